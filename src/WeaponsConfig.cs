/*
 * Groups weapon definitions into regular, special and modular lists loaded from the
 * "WeaponsConfig" resource. The allWeapons property joins the three lists. WeaponConfig carries
 * one weapon's combat stats, effect parameters, unlock rules and prices. Its second constructor
 * builds an enemy weapon from an AircraftConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

[Serializable]
public class WeaponsConfig : Config<WeaponsConfig> {
    public List<WeaponConfig> regular;
    public List<WeaponConfig> special;
    public List<WeaponConfig> modular;

    [JsonIgnore]
    private List<WeaponConfig> _allWeapons;
    [JsonIgnore]
    public List<WeaponConfig> allWeapons {
        // Combines the lists in the order regular, special, modular. All three must be non-null,
        // because Concat throws on a null source.
        get {
            if (_allWeapons != null)
                return _allWeapons;
            var result = new List<WeaponConfig>();
            result.AddRange(regular.Concat(special.Concat(modular)));
            return result;
        }
    }

    public static void Init() {
        load("WeaponsConfig");
    }
}

[Serializable]
public class WeaponConfig {
    public string avatar = string.Empty;
    public string backGround = string.Empty;
    public float cooldown;
    public float damage;
    public float damageRadius;

    public string explosionParticle;
    public string icon;
    /// <summary>
    /// Excluded from JSON, so it is only ever set in code.
    /// </summary>
    [JsonIgnore]
    public string modificators;

    public float attackRange;
    public List<string> upgradeList;
    public int capacity = 0;
    public float damageReduce;
    public float projectileSpeed;
    public WeaponType weaponType;
    public int unlockIndex;

    public float rPercentage1;
    public float rPercentage2;
    public float rPercentage3;
    public float dPercentage1;
    public float dPercentage2;
    public float dPercentage3;

    public float duration;

    public float effectDuration;
    public float effectStrength;
    public float effectDamagePerSecond;

    public ModStats targetStat;
    public string particlesOnEffect;
    public string statisticsGroup;
    public string weaponName;
    public string weaponDescription;
    public int unlockingLevel;
    public int unlockPrice;
    public int ammoPrice;
    public int startAmmo;
    public int[] upgradePrices;

    /// <summary>
    /// Empty constructor that lets the JSON reader and plain new build a default weapon.
    /// </summary>
    public WeaponConfig() {
        
    }

    /// <summary>
    /// Copies only the weapon-related stats. AircraftConfig defaults of range 8 and damage 10 give
    /// attackRange 8 and damage 10f. Prices, ammo and effect fields keep their defaults.
    /// </summary>
    public WeaponConfig(AircraftConfig aircraftConfig) {
        attackRange = aircraftConfig.range;
        damage = aircraftConfig.damage;
        damageRadius = aircraftConfig.damageRadius;
        cooldown = aircraftConfig.cooldown;
        projectileSpeed = aircraftConfig.projectileSpeed;
        weaponType = aircraftConfig.weaponType;
        rPercentage1 = aircraftConfig.rPercentage1;
        rPercentage2 = aircraftConfig.rPercentage2;
        rPercentage3 = aircraftConfig.rPercentage3;
        dPercentage1 = aircraftConfig.dPercentage1;
        dPercentage2 = aircraftConfig.dPercentage2;
        dPercentage3 = aircraftConfig.dPercentage3;
    }
}
