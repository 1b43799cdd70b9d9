using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A set of stat modifiers read from UpgradesConfig. UpgradeController applies a copy per holder;
/// a copy made for an aircraft target can also show particles on it and damage it over time.
/// </summary>
[Serializable]
public class Upgrade
{
    /// <summary>
    /// Display and grouping name, e.g. "damage"; several levels share one name.
    /// </summary>
    public string name;
    /// <summary>
    /// Unique id, e.g. "hp+5"; used for lookups, stacking and saves.
    /// </summary>
    public string upgradeNameId;
    /// <summary>
    /// Seconds left; 0 makes the upgrade permanent.
    /// </summary>
    public float duration;
    public float damagePerSecond;
    /// <summary>
    /// Copies with the same upgradeNameId one holder can carry; 0 means no limit.
    /// </summary>
    public int MaxStackCount;
    public string particlesOnAdd;
    /// <summary>
    /// Runtime flag set by the controller for timed upgrades: only these expire, and they are not
    /// saved.
    /// </summary>
    [JsonIgnore]
    public bool AllowRemove;
    public List<ModModificator> ModificatorList = new List<ModModificator>();

    private IAircraft _target;
    private GameObject _particles;

    public Upgrade()
    {
    }

    /// <summary>
    /// Copy for one holder; target is the aircraft that receives particles and damage, or null.
    /// </summary>
    public Upgrade(Upgrade source, IAircraft target)
    {
        name = source.name;
        upgradeNameId = source.upgradeNameId;
        duration = source.duration;
        damagePerSecond = source.damagePerSecond;
        MaxStackCount = source.MaxStackCount;
        particlesOnAdd = source.particlesOnAdd;
        AllowRemove = source.AllowRemove;
        ModificatorList = source.ModificatorList == null
            ? new List<ModModificator>()
            : source.ModificatorList.Select(x => new ModModificator(x)).ToList();
        _target = target;
    }

    public void OnUpgradeAdd()
    {
        if (string.IsNullOrEmpty(particlesOnAdd) || !IsTargetAlive())
        {
            return;
        }
        _particles = ParticlesFactory.CreateParticles(particlesOnAdd);
        if (_particles != null)
        {
            _particles.transform.SetParent(_target.getTransform, false);
            _particles.transform.localPosition = Vector3.zero;
        }
    }

    public void OnUpgradeRemove()
    {
        if (_particles != null)
        {
            GameObject.Destroy(_particles);
        }
        _particles = null;
    }

    /// <summary>
    /// Deals damagePerSecond * deltaTime to the target, passing this upgrade as the damage source.
    /// </summary>
    public void OnTimeTick(float deltaTime)
    {
        if (damagePerSecond <= 0 || !IsTargetAlive())
        {
            return;
        }
        _target.ReceiveDamage(null, this, damagePerSecond * deltaTime);
    }

    private bool IsTargetAlive()
    {
        // getGameObject is null once the aircraft has been destroyed.
        return _target != null && _target.getGameObject != null;
    }
}
