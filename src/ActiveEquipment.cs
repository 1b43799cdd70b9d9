/*
 * Keeps the player's regular and special weapon lists and two JSON configs: upgrade prices and
 * tips. The constructor loads both configs, either from the download folder or from bundled
 * Resources. RefreshWeapons cleans every weapon and equips each unlocked module that the modules
 * holder lacks. It builds the weapon lists only while one of them is empty, so Game.playerBase and
 * the weapons config must be ready by then. The infinity-ammo calls reach only the weapons already
 * in the lists.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;


public class ActiveEquipment
{
	public ActiveEquipment(ModulesHolder modulesHolderParam)
	{
		regularWeapons = new List<IWeapon>();
		specialWeapons = new List<IWeapon>();

		modulesHolder = modulesHolderParam;

        // When Game.Override() is true, both configs come from files through Import; otherwise a
        // missing Resources asset leaves its property null instead of throwing.
        if (Game.Override())
        {
            Import();
        }
        else
        {
            TextAsset textAsset = Resources.Load("UpgradesPricesConfig") as TextAsset;
            if (textAsset != null)
            {
                upgradesPricesConfig = JsonConvert.DeserializeObject<UpgradesPricesConfigs>(textAsset.text);
            }

            textAsset = Resources.Load("TipsConfig") as TextAsset;
            if (textAsset != null)
            {
                tipsConfig = JsonConvert.DeserializeObject<TipsConfig>(textAsset.text);
            }
        }
	}

	public UpgradesPricesConfigs upgradesPricesConfig { get; private set; }
    public TipsConfig tipsConfig { get; private set; }
	public List<IWeapon> regularWeapons { get; private set; }
	public List<IWeapon> specialWeapons { get; private set; }
	public ModulesHolder modulesHolder { get; private set; }

	/// <summary>
	/// Sets the flag and pushes the mode to each weapon now listed; weapons built later by
	/// RefreshWeapons are not changed by this call.
	/// </summary>
	public void LoadInfinityAmmo()
	{
        _isInfinityAmmo = true;

        foreach (IWeapon w in regularWeapons)
        {
            w.loadInifinityAmmo(0f);
        }

        foreach (IWeapon w in specialWeapons)
        {
            w.loadInifinityAmmo(5f);
        }

	}

    public bool IsInfinityAmmo()
    {
        return _isInfinityAmmo;
    }

    public void UnloadInfinityAmmo()
    {
        _isInfinityAmmo = false;

        foreach (IWeapon w in regularWeapons)
        {
            w.unloadInifinityAmmo();
        }

        foreach (IWeapon w in specialWeapons)
        {
            w.unloadInifinityAmmo();
        }
    }

    bool _isInfinityAmmo;

    /// <summary>
    /// File.ReadAllText throws if a file is absent, so both .txt files must be in the download
    /// folder before the constructor runs in this mode.
    /// </summary>
    private bool Import()
    {
        string path = Game.GetDownloadFolder() + "/UpgradesPricesConfig.txt";
        string dataString = File.ReadAllText(path);

        upgradesPricesConfig = JsonConvert.DeserializeObject<UpgradesPricesConfigs>(dataString);

        path = Game.GetDownloadFolder() + "/TipsConfig.txt";
        dataString = File.ReadAllText(path);

        tipsConfig = JsonConvert.DeserializeObject<TipsConfig>(dataString);

        return false;
    }

	public void RefreshWeapons()
	{
		foreach (IWeapon weapon in regularWeapons)
		{
			weapon.Clean();
		}
		foreach (IWeapon weapon in specialWeapons)
		{
			weapon.Clean();
		}
		
		
		// Each module whose unlock bit is set but that the holder lacks is equipped through the
		// slot configurator, which also sets its equip bit.
		foreach (ModuleConfig moduleConfig in Config<ModulesConfig>.instance.modules)
		{
			if (UnlockManager.isUnlocked(moduleConfig.unlockIndex))
			{
				IModule module = modulesHolder.getModuleByType(moduleConfig.moduleType);
				if (module != null)
				{
					continue;
				}

                Game.slotConfigurator.setModule(new ModuleWrapper()
                {
                    moduleName = moduleConfig.moduleName,
                    isSetting = true,
                    equipIndex = moduleConfig.unlockIndex
                });
            }
		}

		// Weapons are built once: when both lists already hold weapons, only the clean and module
		// steps above run.
		if (regularWeapons.Count != 0 && specialWeapons.Count != 0)
		{
			return;
		}
		
		regularWeapons.Clear();
		specialWeapons.Clear();
		for (int i = 0; i < Config<WeaponsConfig>.instance.regular.Count; ++i)
		{
			regularWeapons.Add(new ProjectileWeapon(Game.playerBase.gameObject, Config<WeaponsConfig>.instance.regular[i]));
		}

		// The special list needs at least four config entries, and its order matches special[0]
		// through special[3].
		ProjectileWeapon rocket = new ProjectileWeapon(Game.playerBase.gameObject, Config<WeaponsConfig>.instance.special[0]);
		TornadoWeapon tornado = new TornadoWeapon(Game.playerBase.gameObject, Config<WeaponsConfig>.instance.special[1]);
		NukeWeapon nuke = new NukeWeapon(Game.playerBase.gameObject, Config<WeaponsConfig>.instance.special[2]);
		TerminatorWeapon terminator = new TerminatorWeapon(Game.playerBase.gameObject, Config<WeaponsConfig>.instance.special[3]);
		specialWeapons.Add(rocket);
		specialWeapons.Add(tornado);
		specialWeapons.Add(nuke);
		specialWeapons.Add(terminator);
	}
	
	/// <summary>
	/// Only ammoPack[0] is read, and an empty list throws. Adding the difference makes the stored
	/// count equal ammoCount: 3 stored and 10 in the pack adds 7, and a higher stored count is
	/// lowered.
	/// </summary>
	public void restockWeapons(List<WeaponAmmo> ammoPack)
	{
		Game.data.weaponsAmmo.AddAmmo(ammoPack[0].weaponType, ammoPack[0].ammoCount - Game.data.weaponsAmmo.getAmmoByType(ammoPack[0].weaponType));
	}

}
