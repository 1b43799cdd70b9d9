/*
 * Gives each config type one lazily loaded static instance. A subclass's Init calls load with a
 * resource name. load first installs a default new T(), then replaces it with the JSON text from a
 * Resources TextAsset when that asset exists. The EnemiesConfig and AircraftConfig types stored in
 * this file describe enemy aircraft stats.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class Config<T> where T : class, new() {
	protected static T _instance;

    public static T instance {
        get { return _instance; }
    }

	private static bool Import(string configName) {
		return false;
	}

    protected static void load(string configName) {
		
		// Later calls do nothing, so the first load wins and Init may be called more than once.
		if (_instance != null) {
			return;
		}

        // Setting a default object first means instance is never null after load, even when the
        // asset is missing.
        _instance = new T();
		
		if (Game.Override()) {
			Import(configName) ;
		} else {
			TextAsset configAsset = Resources.Load(configName) as TextAsset;
			if (configAsset != null) {
				_instance = JsonConvert.DeserializeObject<T>(configAsset.text);
			}
		}
    }
}

[Serializable]
public class EnemiesConfig : Config<EnemiesConfig> {
    public AircraftConfig[] aircrafts;

    public static void Init() {
        load("EnemiesConfig");
    }
}

[Serializable]
public class AircraftConfig {
    public string id;
	/// <summary>
	/// Text of id before the first '!', for example "aid-jet!z" becomes "aid-jet". An id without
	/// '!' is returned whole.
	/// </summary>
	public string simpleName {
		get {
			return id.Split('!')[0];
		}
	}

    public string description = string.Empty;
    public int hp;
    public float movementSpeed = 1;
    public float angularSpeed = 180;
    public int coins;
    public int damage = 10;
    public float damageRadius = 1f;
    public float range = 8;
    public float cooldown = 5;
    public WeaponType weaponType;
    public float projectileSpeed = 5;

    public List<float> hpParameters;
    public string speedParameter = string.Empty;
    public string damageParameter = string.Empty;
    public string attackRangeParameter = string.Empty;
    public string weaponParameter = string.Empty;
    public List<WeaponConfig> bossWeapons;

    public List<string> splines;
    public bool isFriendly;

	public bool isMinigun;

	/// <summary>
	/// These six values are copied one-to-one into a WeaponConfig by its AircraftConfig
	/// constructor.
	/// </summary>
	public float rPercentage1;
    public float rPercentage2;
    public float rPercentage3;
	public float dPercentage1;
    public float dPercentage2;
    public float dPercentage3;

}
