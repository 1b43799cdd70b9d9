/// <summary>
/// What SlotConfigurator needs to equip or unequip one module: its name, whether it is being set,
/// and its bit in the equipped mask.
/// </summary>
public class ModuleWrapper
{
    public string moduleName;
    public bool isSetting;
    public int equipIndex;
}
