/*
 * Reads the upgrades config and builds Upgrade objects by their id. Init must run before
 * CreateUpgrade, because config stays null until the "UpgradesConfig" TextAsset is parsed. If that
 * asset is missing, config also stays null.
 */
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class UpgradeFactory : MonoBehaviour {
	[HideInInspector] public UpgradesConfig config;
	
	public static UpgradeFactory instance { get; private set; }

	void Awake(){
		instance = this;
	}
	
	public void Init(){
		instance = this;	
		var configAsset = Resources.Load("UpgradesConfig") as TextAsset;
		if(configAsset != null){
			config = JsonConvert.DeserializeObject<UpgradesConfig>(configAsset.text);	
		}
	}

	public Upgrade CreateUpgrade(string upgradeNameId) {
		// Matches upgradeNameId exactly. When nothing matches it logs an error and returns null.
		var upgrade = config.upgrades.FirstOrDefault(x => x.upgradeNameId == upgradeNameId);
		if (upgrade != null){
		    return new Upgrade(upgrade, null);
		}
		
		Debug.LogError("Upgrade not found: " + upgradeNameId);
		return null;
	}
}
