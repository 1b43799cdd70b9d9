/*
 * Serializable record of one stat modifier, holding the ModStats it targets plus an additive and a
 * multiplicative amount. The copy constructor and Clone both produce field-by-field copies.
 */
using System;

[Serializable]
public class ModModificator : ICloneable
{
    public string name = "mod-stat";
    public ModStats Property;
    public float Additive;
    public float Multiply;

    public ModModificator()
    {
    }


    public ModModificator(ModModificator target)
    {
        this.name = target.name;
        this.Property = target.Property;
        this.Additive = target.Additive;
        this.Multiply = target.Multiply;
    }

    public override string ToString()
    {
		return Property + " [+" + Additive + "][*" + Multiply + "]";
    }

    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
