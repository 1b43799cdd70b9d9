/*
 * Holds a numeric stat as a base value plus lists of additive and multiplicative modifiers, and
 * caches the combined result. Every change to the base or the lists marks the cache stale and
 * raises Changed, and the next read of Value or IntValue recomputes it through Evaluate.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ModProperty
{
    [SerializeField]
    private float _baseValue;

    private float _cachedValue;
    /// <summary>
    /// Starts true so the first read computes the value.
    /// </summary>
    private bool _invalidated = true;
    private bool _canBeNegative = true;
    private List<float> _additiveMods = new List<float>();
    private List<float> _multiplyMods = new List<float>();

    public ModProperty(bool canBeNegative = true)
    {
        _canBeNegative = canBeNegative;
    }

    public event VoidDelegate Changed;

    public float BaseValue
    {
        get { return _baseValue; }
        set { _baseValue = value; Invalidate(); }
    }

    public float Value
    {
        // With canBeNegative false a negative result reads as 0, while the cache keeps the
        // negative number.
        get { Refresh(); return (_canBeNegative) || (_cachedValue >= 0f) ? _cachedValue : 0f; }
    }

    public int IntValue
    {
        // Rounds the cached result up without the non-negative clamp, so 2.1 gives 3 and -1.5
        // gives -1.
        get { Refresh(); return Mathf.CeilToInt(_cachedValue); }
    }

    public bool BoolValue
    {
        // Looks only at the first additive modifier, else the first multiplier, else the base, and
        // never at the combined value.
        get
        {
            if(_additiveMods.Count > 0)
            {
                return _additiveMods[0] != 0;
            }
            if (_multiplyMods.Count > 0)
            {
                return _multiplyMods[0] != 0;
            }
            return BaseValue != 0;
        }
    }

    public ModProperty AddAdditiveMod(float mod)
    {
        _additiveMods.Add(mod);
        Invalidate();
        return this;
    }

    public ModProperty RemoveAdditiveMod(float mod)
    {
        // Removes only the first equal value, so callers must pass the same float they added; a
        // missing value is ignored but still raises Changed.
        _additiveMods.Remove(mod);
        Invalidate();
        return this;
    }

    public ModProperty AddMultiplyMod(float mod)
    {
        _multiplyMods.Add(mod);
        Invalidate();
        return this;
    }

    public ModProperty RemoveMultiplyMod(float mod)
    {
        _multiplyMods.Remove(mod);
        Invalidate();
        return this;
    }

    public void Invalidate()
    {
        _invalidated = true;
        if (Changed != null)
        {
            Changed();
        }
    }

    public void Refresh()
    {
        if (_invalidated)
        {
            _cachedValue = Evaluate();
            _invalidated = false;
        }
    }

    public virtual float GetAdditiveMods()
    {
        return _additiveMods.Sum();
    }

    public virtual float GetMultiplyMods()
    {
        return _multiplyMods.Sum();
    }

    protected virtual float Evaluate()
    {
        float value = BaseValue;
        value += GetAdditiveMods();

        // Each multiplier compounds on the running total: base 10 with additive 2 and multipliers
        // 0.5 and 0.1 gives 12, then 18, then 19.8.
        foreach (var mult in _multiplyMods)
        {
            value += value*mult;
        }

        return value;
    }

    public override string ToString()
    {
        return BaseValue + " / " + Value;
    }
}
