/*
 * Decides when to send friendly aid jets, based on the level number and the player base's health,
 * each time checkHpForAidJet is called. _friendlyJetCount counts every jet sent since the last
 * clear and caps how many a level gets, while _allyJets holds only jets still alive, so clear can
 * destroy them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendlyAircraftManager
{
	public FriendlyAircraftManager(LevelConfig _currentConfigParam)
	{
		this._currentConfig = _currentConfigParam;
		this.clear();
	}
	public void clear()
	{
		this.destroyAllyJets();
		this._friendlyJetCount = 0;
		this._allyJets = new List<IAircraft>();
		this.isBossLevelAidJetSpawned = false;
	}
	/// <summary>
	/// Level 2 gets one jet at 75% health or less. Level 4 sends jets while health stays above 60%
	/// until two have gone out, or one jet once it is at or below 60%. Levels 3 and 5 get one jet
	/// at 50% or less. Level 6 and up get a first jet at 70% or less and a second at 50% or less. A
	/// total of -1 disables all of this.
	/// </summary>
	public void checkHpForAidJet(int totalEnemiesSpawned, bool isBossLevel = false)
	{
		if (this._currentConfig == null)
		{
			return;
		}
		this._totalEnemiesSpawned = totalEnemiesSpawned;
		if (this._currentConfig.totalEnemies == -1)
		{
			return;
		}
		switch (this._currentConfig.number)
		{
		case 2:
			if (Game.playerBase.hpPrecentage <= 0.75f && this._friendlyJetCount < 1)
			{
				this.SpawnFriendlyAircraft();
			}
			break;
		case 4:
			if (Game.playerBase.hpPrecentage <= 0.6f && this._friendlyJetCount < 1)
			{
				this.SpawnFriendlyAircraft();
			}
			if (Game.playerBase.hpPrecentage > 0.6f && this._friendlyJetCount < 2)
			{
				this.SpawnFriendlyAircraft();
			}
			break;
		default:
			if (this._currentConfig.number <= 5 && this._currentConfig.number >= 3)
			{
				if (Game.playerBase.hpPrecentage <= 0.5f && this._friendlyJetCount < 1)
				{
					this.SpawnFriendlyAircraft();
				}
			}
			else if (this._currentConfig.number >= 6)
			{
				if (this._friendlyJetCount < 1)
				{
					if (Game.playerBase.hpPrecentage <= 0.7f)
					{
						this.SpawnFriendlyAircraft();
					}
				}
				else if (this._friendlyJetCount < 2 && Game.playerBase.hpPrecentage <= 0.5f)
				{
					this.SpawnFriendlyAircraft();
				}
			}
			break;
		}
		// A one-time extra jet on the first boss level, sent when base hp is 20 or less and no
		// ally jet is alive. The flag is reset only by clear.
		if (isBossLevel && this._currentConfig.number == Game.TrueLevelManager.firstBossLevel && !this.isBossLevelAidJetSpawned && Game.playerBase.hp <= 20 && this._allyJets != null && this._allyJets.Count == 0)
		{
			this.isBossLevelAidJetSpawned = true;
			this.SpawnFriendlyAircraft();
		}
	}
	private void SpawnFriendlyAircraft()
	{
		this._friendlyJetCount++;
		IAircraft ally = Game.AircraftSpawner.SpawnFriendlyAircraft("aid-jet!z", this._totalEnemiesSpawned);
		this._allyJets.Add(ally);
		// Removing the jet from the list when it is destroyed keeps the alive check above and
		// destroyAllyJets from seeing jets that are already gone.
		ally.Destroyed += delegate(IAircraft aircraft)
		{
			this._allyJets.Remove(ally);
		};
	}
	private void destroyAllyJets()
	{
		if (this._allyJets != null && this._allyJets.Count > 0)
		{
			foreach (IAircraft iAircraft in this._allyJets)
			{
				iAircraft.DestrWithCleanRockets();
				UnityEngine.Object.Destroy(iAircraft.getGameObject);
			}
		}
	}
	private int _friendlyJetCount;
	private List<IAircraft> _allyJets;
	private LevelConfig _currentConfig;
	private int _totalEnemiesSpawned;
	private bool isBossLevelAidJetSpawned;
}
