/*
 * Weapon core: per-type ammo storage, and a base weapon whose stats are modifiable properties
 * seeded from a WeaponConfig. WeaponAmmoList keeps one count per WeaponType, creates zero entries
 * on demand and raises OnAmmoChange after changes. BaseWeapon registers each stat under a ModStats
 * key so its UpgradeController can modify it, treats time since the last shot as its cooldown, and
 * leaves per-shot and per-tick behaviour to OnFire and OnUpdate overrides. Callers advance it with
 * Update, check isAvailable, then call Fire, which takes ammo from the shared game data unless
 * infinite ammo is loaded.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


[Serializable]
public class WeaponAmmoList
{
    [JsonProperty("weaponsAmmo")] private List<WeaponAmmo> weaponsAmmo = new List<WeaponAmmo>();

    public event VoidDelegate OnAmmoChange;

    /// <summary>
    /// Never returns null: a missing type gets a new zero-count entry added to the list, so even
    /// reads grow the serialized list.
    /// </summary>
    protected WeaponAmmo getWeaponAmmo( WeaponType wt )
    {
        WeaponAmmo wa = weaponsAmmo.FirstOrDefault( x => x.weaponType == wt );

        if ( wa == null )
        {
            wa = new WeaponAmmo( wt, 0 );
            weaponsAmmo.Add( wa );
        }

        return wa;
    }

    public bool RemoveAmmo( WeaponType wt, int amount )
    {
        WeaponAmmo wa = getWeaponAmmo( wt );

        // If the count is too low, the call returns false and changes nothing, and OnAmmoChange is
        // not raised.
        if ( wa.ammoCount < amount )
        {
            return false;
        }

        wa.ammoCount -= amount;

        if ( OnAmmoChange != null )
            OnAmmoChange();

        return true;
    }

    public bool AddAmmo( WeaponType wt, int amount )
    {
        WeaponAmmo wa = getWeaponAmmo( wt );

        // Zero or negative amounts add nothing, but the change event still fires and the call
        // still returns true.
        if ( amount > 0 )
        {
            wa.ammoCount += amount;
        }

        if ( OnAmmoChange != null )
            OnAmmoChange();

        // Above 5 basic rockets, the low-ammo HUD warning and the alarm are cleared.
        if ( wt == WeaponType.Rocket0 )
        {
            if (getAmmoByType( wt ) > ProjectileWeapon.ammoThreshold)
            {
                Game.ui.hud.landscapePanel.lowAmmo.SetActive( false );
                Game.sound.StopAmmoAlarm();
            }
           
        }

        return true;
    }

    /// <summary>
    /// A negative amount leaves the count unchanged.
    /// </summary>
    public bool SetAmmo( WeaponType wt, int amount )
    {
        WeaponAmmo wa = getWeaponAmmo( wt );

        if ( amount >= 0 )
        {
            wa.ammoCount = amount;
        }

        if ( OnAmmoChange != null )
            OnAmmoChange();

        return true;
    }

    public int getAmmoByType(WeaponType wt)
    {
        WeaponAmmo wa = getWeaponAmmo(wt);

        if (wa == null)
        {
            wa = new WeaponAmmo(wt, 0);
            weaponsAmmo.Add(wa);
        }

        return wa.ammoCount;
    }

}

[Serializable]
public class WeaponAmmo
{
    public WeaponType weaponType;
    public int ammoCount;

    public WeaponAmmo()
    {
    }

    public WeaponAmmo(WeaponType weaponTypeParam, int amount)
    {
        weaponType = weaponTypeParam;
        ammoCount = amount;
    }
}

public class BaseWeapon : IModPropertyHolder, IWeapon
{
    protected GameObject _owner;

    protected WeaponConfig _weaponConfig;

    /// <summary>
    /// Seconds elapsed since the last shot. Update counts it up and Fire resets it to 0, so a
    /// larger value means further along in reloading.
    /// </summary>
    protected float _currentCooldown;

    public UpgradeController upgradeController;

    protected string _statisticsGroup;
    protected string _icon;
    protected string _weaponName;

    /// <summary>
    /// While true, ammo is neither reported nor consumed, and _infinityCooldown replaces the
    /// configured cooldown in every cooldown check.
    /// </summary>
    public bool _isInfinity;
    
    private float _infinityCooldown;
    
    public float speed
    {
        get
        {
            return _speed.Value;
        }
    }

    public bool isDisarm { get; private set; }

    public WeaponConfig getConfig
    {
        get { return _weaponConfig; }
    }

    public GameObject owner
    {
        get { return _owner; }
    }

    public string statisticsGroup
    {
        get { return _statisticsGroup; }
    }

    public string icon
    {
        get { return _icon; }
    }
    public string explosionParticle { get { return _weaponConfig.explosionParticle; } }
    public ModStats targetStat { get { return _weaponConfig.targetStat; } }


    protected ModProperty _damage = new ModProperty();
    protected ModProperty _attackRange = new ModProperty();
    protected ModProperty _maxCooldown = new ModProperty();
    protected ModProperty _damageRadius = new ModProperty();
    protected ModProperty _speed = new ModProperty();
    protected ModProperty _capacity = new ModProperty();
    protected ModProperty _damageReduce = new ModProperty();
    protected ModProperty _duration = new ModProperty();
    protected ModProperty _effectDuration = new ModProperty();
    protected ModProperty _effectStrength = new ModProperty(true);
    protected ModProperty _effectDamagePerSecond = new ModProperty(true);

    protected List<ModModificator> _activeMods = new List<ModModificator>();
    protected ModPropertyHolder _modPropertyHolder = new ModPropertyHolder();

    protected BaseWeapon() {

    }

    public BaseWeapon(GameObject owner, WeaponConfig config)
    {
        _modPropertyHolder.RegisterProperty(ModStats.AttackRange, _attackRange);
        _modPropertyHolder.RegisterProperty(ModStats.Damage, _damage);
        _modPropertyHolder.RegisterProperty(ModStats.DamageRadius, _damageRadius);
        // ReloadSpeed upgrades act on _maxCooldown, the reload time itself.
        _modPropertyHolder.RegisterProperty(ModStats.ReloadSpeed, _maxCooldown);
        _modPropertyHolder.RegisterProperty(ModStats.Speed, _speed);
        _modPropertyHolder.RegisterProperty(ModStats.Capacity, _capacity);
        _modPropertyHolder.RegisterProperty(ModStats.DamageReduce, _damageReduce);
        _modPropertyHolder.RegisterProperty(ModStats.Duration, _duration);
        _modPropertyHolder.RegisterProperty(ModStats.EffectDuration, _effectDuration);
        _modPropertyHolder.RegisterProperty(ModStats.EffectStrength, _effectStrength);
        _modPropertyHolder.RegisterProperty(ModStats.DamagePerSecond, _effectDamagePerSecond);

        _weaponConfig = config;

        _owner = owner;

        _statisticsGroup = config.statisticsGroup;

        _damageRadius.BaseValue = config.damageRadius;
        _attackRange.BaseValue = config.attackRange;
        _damage.BaseValue = config.damage;
        _maxCooldown.BaseValue = config.cooldown;
        _weaponName = config.weaponName;
        _speed.BaseValue = config.projectileSpeed;
        _capacity.BaseValue = config.capacity;
        _damageReduce.BaseValue = config.damageReduce;
        _duration.BaseValue = config.duration;
        _effectDuration.BaseValue = config.effectDuration;
        _effectStrength.BaseValue = config.effectStrength;
        _effectDamagePerSecond.BaseValue = config.effectDamagePerSecond;
        
        _icon = config.icon;
        // The controller receives the holder with all eleven properties above already registered.
        upgradeController = new UpgradeController(_weaponName, _modPropertyHolder);
    }

    /// <summary>
    /// Exposes an extra property to upgrades under another ModStats key.
    /// </summary>
    public void addProperty(ModStats stat, ModProperty modProp)
    {
        _modPropertyHolder.RegisterProperty(stat, modProp);
    }

    private string GetPrefsKey(ModStats stat)
    {
        // The key is the weapon name, an underscore, then the stat enum's name.
        return _weaponName + "_" + stat;
    }

    private void SaveStat(Upgrade stat)
    {
    }

    private int LoadStat(ModStats stat, int defaultValue)
    {
        return PlayerPrefs.GetInt(GetPrefsKey(stat), defaultValue);
    }

    public virtual void Save()
    {
        foreach (var stat in upgradeController.upgrades)
        {
            SaveStat(stat);
        }
    }

    public virtual void Load()
    {
    }
   
    public void resetCooldown()
    {
        _currentCooldown = 0;
    }

    public void Disarm()
    {
        isDisarm = true;
    }

    public bool isUnlocked()
    {
        return UnlockManager.isUnlocked(_weaponConfig.unlockIndex);
    }

    public string getName()
    {
        return _weaponName;
    }

    /// <summary>
    /// -1 marks infinite ammo, and isAvailable accepts it. Otherwise the count comes from Game.data
    /// for getWeaponType(), which is None unless a subclass overrides it.
    /// </summary>
    public int getAmmo()
    {
        if (_isInfinity)
        {
            return -1;
        }
        return (int)Game.data.getAmmoByType(getWeaponType());
    }
    
    public int getUnlockIndex()
    {
        return _weaponConfig.unlockIndex;
    }

    public int getUnlockLevel()
    {
        return _weaponConfig.unlockingLevel;
    }

    /// <summary>
    /// Damage falls off in three rings whose widths are fractions of the damage radius. E.g. radius
    /// 10 with rPercentages 0.2, 0.3 and 0.5 gives r1 2, r2 5 and r3 10, so a hit at 3 units deals
    /// damage times dPercentage2 and a hit at 11 deals 0.
    /// </summary>
    public virtual float getDamage(float distance)
    {
        if(distance>_damageRadius.Value)
            return 0;

        var dmg = _damage.Value;

        
        var r1 = _weaponConfig.rPercentage1 * _damageRadius.Value;
        var r2 = r1 + _weaponConfig.rPercentage2 * _damageRadius.Value;
        var r3 = r2 + _weaponConfig.rPercentage3 * _damageRadius.Value;

        if (distance <= r1)
            dmg *= _weaponConfig.dPercentage1;

        if(distance >= r1 && distance <= r2)
            dmg *= _weaponConfig.dPercentage2;

        if(distance >= r2 && distance <= r3)
            dmg *= _weaponConfig.dPercentage3;

        return dmg;
    }

    /// <summary>
    /// getR1 to getR3 return the same cumulative ring edges that getDamage uses.
    /// </summary>
    public float getR1()
    {
        return _weaponConfig.rPercentage1 * _damageRadius.Value;
    }

    public float getR2()
    {
        return _weaponConfig.rPercentage1 * _damageRadius.Value + _weaponConfig.rPercentage2 * _damageRadius.Value;

    }

    public float getR3()
    {
        return _weaponConfig.rPercentage1 * _damageRadius.Value + _weaponConfig.rPercentage2 * _damageRadius.Value + _weaponConfig.rPercentage3 * _damageRadius.Value;

    }

    public virtual void addForClean(GameObject deployedCloud)
    {
    }

    public string getParticlesOnEffect()
    {
        return _weaponConfig.particlesOnEffect;
    }

    public float getAttackRange()
    {
        return _attackRange.Value;
    }

    public float getDamageRadius()
    {
        return _damageRadius.Value;
    }

    public float getCooldown()
    {
        return _currentCooldown;
    }
    
    public float getProjectileSpeed()
    {
        return _speed.Value;
    }

    public float getDuration()
    {
        return _duration.Value;
    }

    public float getEffectDuration()
    {
        return _effectDuration.Value;
    }

    public float getEffectStrength()
    {
        return _effectStrength.Value;
    }

    public float getDamagePerSecond()
    {
        return _effectDamagePerSecond.Value;
    }

    public int getCapacity()
    {
        return _capacity.IntValue;
    }

    public virtual WeaponType getWeaponType()
    {
        return WeaponType.None;
    }

    public UpgradeController getUpgradeController()
    {
        return upgradeController;
    }

    /// <summary>
    /// Runs from 1 just after firing to 0 when reloaded; e.g. a 4 s cooldown with 1 s elapsed gives
    /// 1 - 1/4 = 0.75, clamped at 0 once 4 s have passed.
    /// </summary>
    public float getCooldown01()
    {
        if (_isInfinity)
        {
            return Mathf.Max(0, 1f - _currentCooldown / _infinityCooldown );
        } else
        {
            return Mathf.Max(0, 1f - _currentCooldown / _maxCooldown.Value );
        }
    }

    /// <summary>
    /// Returns the cooldown actually in force, so AidBoxProjectile's lifetime follows the
    /// infinite-ammo override.
    /// </summary>
    public float getMaxCooldown()
    {
        if (_isInfinity)
        {
            return _infinityCooldown;
        }
        else
        {
            return _maxCooldown.Value;
        }        
    }

    /// <summary>
    /// Disarm blocks firing for good, since nothing here resets isDisarm. Elapsed time must
    /// strictly exceed the cooldown, so a weapon set by Clean becomes ready only after the next
    /// positive tick.
    /// </summary>
    public bool isAvailable()
    {
        if (isDisarm)
        {
            return false;
        }

        if (_isInfinity)
        {
            return (_currentCooldown > _infinityCooldown);
        }

        return (getAmmo() > 0 || getAmmo() == -1) && _currentCooldown > _maxCooldown.Value;
    }

    /// <summary>
    /// Passing 0, or leaving newCooldown out, copies the current max cooldown at call time; later
    /// ReloadSpeed upgrades do not change that copy.
    /// </summary>
    public void loadInifinityAmmo(float newCooldown = 0)
    {
        _isInfinity = true;
        if (newCooldown == 0)
        {
            _infinityCooldown = _maxCooldown.Value;
        }
        else
        {
            _infinityCooldown = newCooldown;
        }
       
    }

    public void unloadInifinityAmmo()
    {
        _isInfinity = false;
    }

    /// <summary>
    /// Skipped while paused, so the cooldown freezes. OnUpdate runs after the increment, so
    /// overrides see the new value.
    /// </summary>
    public void Update(float tickTime)
    {
        if ( Game.pause )
            return;

        _currentCooldown += tickTime;

        OnUpdate();
    }

    protected virtual void OnUpdate()
    {

    }


    /// <summary>
    /// Ammo is taken and the cooldown restarted before OnFire runs, so an override sees
    /// getCooldown01 at 1 and the reduced ammo count.
    /// </summary>
    public void Fire(Vector3 from, Vector2 to, IDamageReceiver target = null)
    {
        //unlimited ammo for special weapons
        if (!_isInfinity)
        {
            Game.data.weaponsAmmo.RemoveAmmo(getWeaponType(), 1);
        }

        _currentCooldown = 0;

        OnFire(from, to, target);
    }

    protected virtual void OnFire(Vector3 from, Vector2 to, IDamageReceiver target = null)
    {

    }

    public ModProperty GetModProperty(ModStats stat)
    {
        return _modPropertyHolder.GetModProperty(stat);
    }

    public virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Sets elapsed time to the full cooldown, so in normal mode getCooldown01 reads 0 and the
    /// weapon counts as reloaded.
    /// </summary>
    public virtual void Clean()
    {
        _currentCooldown = _maxCooldown.Value;
    }
}
