/*
 * Maps each ModStats key to one ModProperty for lookup. The first registration for a key is kept
 * and later ones are ignored, and lookups for an unknown key return null instead of throwing.
 */
using System.Collections.Generic;

public sealed class ModPropertyHolder : IModPropertyHolder
{
    private Dictionary<ModStats, ModProperty> _properties;

    public ModPropertyHolder()
    {
        _properties = new Dictionary<ModStats, ModProperty>();
    }

    public ModPropertyHolder(int size)
    {
        // size only presizes the dictionary; it does not cap the count.
        _properties = new Dictionary<ModStats, ModProperty>(size);
    }

    public void RegisterProperty(ModStats name, ModProperty property)
    {
        if (!_properties.ContainsKey(name))
        {
            _properties.Add(name, property);
        }
    }

    public bool UnregisterProperty(ModStats name)
    {
        return _properties.Remove(name);
    }

    public IEnumerable<ModStats> RegisteredNames
    {
        // Returns a live view of the keys, so changing the holder while enumerating it throws.
        get { return _properties.Keys; }
    }

    public void Clear()
    {
        _properties.Clear();
    }

    public ModProperty GetModProperty(ModStats stat)
    {
        ModProperty modProperty;
        _properties.TryGetValue(stat, out modProperty);
        return modProperty;
    }
}
