/*
 * Applies timed or permanent upgrades to one holder's ModProperty values and keeps the applied
 * upgrades in a list. AddUpgrade stacks or refreshes entries, and RemoveUpgrade undoes exactly the
 * modifiers that were applied. FixedUpdate ticks and expires upgrades, and the owner must call it
 * because the class is not a MonoBehaviour. Controllers whose target name contains the player
 * prefix register with Game.upgradesInfo once data is loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;


public class UpgradeController
{
	public string targetName;
	IModPropertyHolder _holder;
	bool _removeAll;

	public List<Upgrade> upgrades { get; private set; }

	public UpgradeController(string targetNameParam, IModPropertyHolder holder)
	{
		targetName = targetNameParam;
		_holder = holder;
		
		upgrades = new List<Upgrade>();
		if (targetName != null && targetName.Contains(StringConstants.PLAYER_PREFIX))
        {
            Game.DataLoaded += OnDataLoaded;
            if (Game.DataIsReady)
            {
                OnDataLoaded();
            }
		}
	}

    void OnDataLoaded()
    {
        // Unsubscribing first makes this run only once, and the check prevents registering the
        // same controller twice.
        Game.DataLoaded -= OnDataLoaded;
        if (!Game.upgradesInfo.isControllerRegistered(this))
        {
            Game.upgradesInfo.RegisterController(this);
        }
    }

	public Upgrade AddUpgrade(Upgrade upgrade, IAircraft target = null)
	{
        if (upgrade == null)
            return null;
        // The cap is reached when the number of stored upgrades with this id meets MaxStackCount
        // of the shortest-lived one. That entry then takes the incoming duration, and no modifier
        // is applied again. With a cap of 2 and stored durations 3 and 7, adding one of 10 turns
        // the 3 into 10.
        if (upgrade.MaxStackCount != 0)
        {
            int count = 0;
            Upgrade refUpgrade = null;
            foreach (Upgrade storedUpgrade in upgrades)
            {
                if (storedUpgrade.upgradeNameId == upgrade.upgradeNameId)
                {
                    count++;
                    if (refUpgrade == null)
                    {
                        refUpgrade = storedUpgrade;
                    }
                    else if (refUpgrade.duration > storedUpgrade.duration)
                    {
                        refUpgrade = storedUpgrade;
                    }
                }
            }
            if (refUpgrade != null && count >= refUpgrade.MaxStackCount)
            {
                refUpgrade.duration = upgrade.duration;
                return refUpgrade;
            }
        }

        

        Upgrade newUpgrade = new Upgrade(upgrade, target);
		upgrades.Add(newUpgrade);
        newUpgrade.OnUpgradeAdd();
		foreach (ModModificator modificator in newUpgrade.ModificatorList)
		{
			ModProperty prop = _holder.GetModProperty(modificator.Property);
			if (prop != null)
			{
				// Zero parts are skipped, the same as in removal, so each applied mod is taken off
				// exactly once.
				if (modificator.Additive != 0)
				{
					prop.AddAdditiveMod(modificator.Additive);
				}
				if (modificator.Multiply != 0)
				{
					prop.AddMultiplyMod(modificator.Multiply);
				}
			}
		}
		// Only a nonzero duration sets AllowRemove here; CheckUpgrades counts down and expires
		// only upgrades that have it set.
		if (newUpgrade.duration != 0)
		{
			newUpgrade.AllowRemove = true;
		}
        return newUpgrade;
	}

	public void RemoveUpgrade(string upgradeNameIdParam)
    {
		Upgrade upgradeToRemove = null;
		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.upgradeNameId == upgradeNameIdParam)
			{
                // The first match is taken unless a later match has a longer nonzero duration.
                // With no match, null is passed on and only a warning is logged.
                if (upgradeToRemove == null)
                {
					upgradeToRemove = upgrade;
				}
                else if (upgrade.duration != 0 && upgrade.duration > upgradeToRemove.duration)
                {
                    upgradeToRemove = upgrade;
				}
		
			}
		}

        RemoveUpgrade(upgradeToRemove);
	}

    void RemoveUpgrade(Upgrade upgrade)
    {
        if (upgrades.Contains(upgrade))
        {
            foreach (ModModificator modificator in upgrade.ModificatorList)
            {
                ModProperty prop = _holder.GetModProperty(modificator.Property);
                if (prop != null)
                {
                    if (modificator.Additive != 0)
                    {
                        prop.RemoveAdditiveMod(modificator.Additive);
                    }
                    if (modificator.Multiply != 0)
                    {
                        prop.RemoveMultiplyMod(modificator.Multiply);
                    }
                }
            }
            upgrade.OnUpgradeRemove();
            upgrades.Remove(upgrade);
        }
        else
        {
            Debug.LogWarning("Trying remove Upgrade, which don't exist[" + upgrade?.upgradeNameId + "]");
        }
    }

	public void RemoveUpgrades()
	{
		if (_removeAll)
		{
			return;
		}
		_removeAll = true;
	}

	public void CheckUpgrades()
	{
		// Walking backward lets entries be removed without skipping the next one. With duration
		// 0.05 and fixedDeltaTime 0.02, an upgrade is removed on the third tick.
		for (int i = upgrades.Count - 1; i >= 0; i--)
		{
			Upgrade upgrade = upgrades[i];
			if (_removeAll)
			{
				RemoveUpgrade(upgrade);
				continue;
			}
			upgrade.OnTimeTick(Time.fixedDeltaTime);

			if (!upgrade.AllowRemove)
				continue;
        
			upgrade.duration -= Time.fixedDeltaTime;
            
			if (upgrade.duration <= 0)
			{
				RemoveUpgrade(upgrade);
				continue;
			}
		}
		_removeAll = false;
	}

	public void FixedUpdate()
	{
		if (_holder == null)
		{
			return;
		}

		// An empty list also returns here, so a pending remove-all stays set until upgrades exist
		// again.
		if (Game.pause || upgrades.Count == 0)
		{
			return;
		}

		CheckUpgrades();
	}
}
