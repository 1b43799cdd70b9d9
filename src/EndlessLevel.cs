/*
 * Runs an endless wave mode as a small state machine that Update advances each frame. It spawns
 * the current wave's enemies, either one at a time with a cooldown between them or all at once as
 * a group, then waits until the number eliminated catches up with the number spawned before
 * generating the next, larger wave. Wave difficulty comes from a wave counter kept in Game.data,
 * which SelectWave advances and restart rolls back. Destroyed events on each enemy feed
 * OnEnemyDestroy, which keeps the eliminated total in step. Until restart runs, the state stays
 * None and Update does nothing.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EndlessLevel : ILevel
{
	public int totalEnemiesSpawned { get; private set; }

	public int totalEnemiesEliminated { get; private set; }

	public bool isLevelStarted { get; private set; }

	public bool isWon { get; set; }

	/// <summary>
	/// Seconds that must pass between single spawns, compared against _spawnCooldown in
	/// SpawnSingle. It is 0.05 when the player base has instaWin set, 1.6 once the endless index is
	/// above 8, and 1.8 otherwise.
	/// </summary>
	public float SPAWN_DELAY
	{
		get
		{
			if (Game.playerBase.instaWin)
			{
				return 0.05f;
			}
			if (this._currentWaveEndlessIndex > 8)
			{
				return 1.6f;
			}
			return 1.8f;
		}
	}
	public EndlessLevel()
	{
		this._endlessConfig = new LevelConfig
		{
			levelType = LevelType.Endless,
			name = "-10",
			backgrounds = new List<string>
			{
				"land_0",
				"land_1",
				"land_2",
				"water_0",
				"water_1",
				"water_2",
				"desert_0",
				"desert_1",
				"desert_2",
				"mountains_0",
				"mountains_1",
				"mountains_2"
			}
		};
		Game.ActiveEquipment.LoadInfinityAmmo();
		this._currentState = endlessLevelStates.None;
	}
	/// <summary>
	/// Tears down what restart sets up: live enemies, the superPlane, the boss and the pending
	/// coroutine, and it zeroes the counters. It leaves _currentState and _currentWaveEndlessIndex
	/// as they are, and restart sets both again.
	/// </summary>
	public void clear()
	{
		if (this._enemies != null && this._enemies.Count != 0)
		{
			foreach (IAircraft iAircraft in this._enemies)
			{
				iAircraft.DestrWithCleanRockets();
				UnityEngine.Object.Destroy(iAircraft.getGameObject);
			}
		}
		if (this.superPlane != null)
		{
			if (this.isWon)
			{
				// A won level kills the superPlane through ReceiveDamage with infinite damage from
				// a regular weapon attributed to the player base, so it goes through the damage
				// path rather than being removed directly as in the else branch.
				this.superPlane.ReceiveDamage(new ProjectileWeapon(Game.playerBase.gameObject, Config<WeaponsConfig>.instance.regular[0]), null, float.PositiveInfinity);
			}
			else
			{
				this.superPlane.DestrWithCleanRockets();
				UnityEngine.Object.Destroy(this.superPlane.getGameObject);
			}
		}
		if (this._crt != null)
		{
			// Stopping the coroutine keeps a delayed call from firing into a level that has
			// already been cleared.
			Game.TrueLevelManager.StopCoroutine(this._crt);
			this._crt = null;
		}
		this._enemies = new List<IAircraft>();
		this._spawnCooldown = 0f;
		this.superPlane = null;
		this.totalEnemiesSpawned = 0;
		this.totalEnemiesEliminated = 0;
		this._enemiesLeftToSpawnInWave = 0;
		this._enemyIndex = 0;
		this._waveIndex = 0;
		this.isLevelStarted = false;
		if (this.boss != null && this.boss.getGameObject)
		{
			UnityEngine.Object.Destroy(this.boss.getGameObject);
		}
		Game.ActiveEquipment.UnloadInfinityAmmo();
		this.boss = null;
	}
	public void restart()
	{
		this.clear();
		// Steps the stored wave back by four, floored at zero, so a restart resumes a few waves
		// below where the last run reached. For example, a stored 10 becomes 6 and a stored 2
		// becomes 0.
		Game.data.wavesEndless = Mathf.Max(0, (int)Game.data.wavesEndless - 4);
		this._currentWaveEndlessIndex = Game.data.wavesEndless;
		this.SelectWave();
		// The handle is kept so clear can stop the coroutine if the level is torn down within
		// those 8 seconds.
		this._crt = Game.TrueLevelManager.StartCoroutine(this.delaySpawnSuperPlane(8f));
		this.isLevelStarted = true;
		// clear unloads the infinite ammo, so it has to be loaded again after clear has run.
		Game.ActiveEquipment.LoadInfinityAmmo();
	}
	/// <summary>
	/// Exactly one branch runs, because the ranges (below 2, 2 to 6, 7 to 13, 14 to 21, and 22 and
	/// up) cover every index without overlap. From index 2 on, the count is (4 + index) * 1.2
	/// truncated: index 5 gives 10.8, so 10, and index 22 gives 31.2, so 31. Every pool name gets
	/// "!z" appended before it is spawned.
	/// </summary>
	private void GenerateWave()
	{
		this._currentWave = new LevelWave();
		if (this._currentWaveEndlessIndex < 2)
		{
			this._currentWave.count = 4;
			this._currentWave.enemies = new List<string>();
			foreach (string item in EndlessAircrafts.tierOneAircrafts)
			{
				this._currentWave.enemies.Add(item + "!z");
			}
		}
		if (2 <= this._currentWaveEndlessIndex && this._currentWaveEndlessIndex < 7)
		{
			this._currentWave.count = (int)((4f + this._currentWaveEndlessIndex) * 1.2f);
			this._currentWave.enemies = new List<string>();
			foreach (string item in EndlessAircrafts.tierTwoAircrafts)
			{
				this._currentWave.enemies.Add(item + "!z");
			}
		}
		if (7 <= this._currentWaveEndlessIndex && this._currentWaveEndlessIndex < 14)
		{
			this._currentWave.count = (int)((4f + this._currentWaveEndlessIndex) * 1.2f);
			this._currentWave.enemies = new List<string>();
			foreach (string item in EndlessAircrafts.tierThreeAircrafts)
			{
				this._currentWave.enemies.Add(item + "!z");
			}
		}
		if (14 <= this._currentWaveEndlessIndex && this._currentWaveEndlessIndex < 22)
		{
			this._currentWave.count = (int)((4f + this._currentWaveEndlessIndex) * 1.2f);
			this._currentWave.enemies = new List<string>();
			foreach (string item in EndlessAircrafts.tierFourAircrafts)
			{
				this._currentWave.enemies.Add(item + "!z");
			}
		}
		if (22 <= this._currentWaveEndlessIndex)
		{
			this._currentWave.count = (int)((4f + this._currentWaveEndlessIndex) * 1.2f);
			this._currentWave.enemies = new List<string>();
			foreach (string item in EndlessAircrafts.tierFiveAircrafts)
			{
				this._currentWave.enemies.Add(item + "!z");
			}
		}
	}
	/// <summary>
	/// Order matters here. The reward and the NewWave callback use the index of the wave just
	/// generated, and the stored counter is incremented only afterwards.
	/// </summary>
	private void SelectWave()
	{
		this._currentWave = null;
		this._waveIndex++;
		this.GenerateWave();
		this._enemiesLeftToSpawnInWave = this._currentWave.count;
		this._enemyIndex = 0;
		this._currentState = endlessLevelStates.SpawnNewEnemy;
		if (Game.TrueLevelManager.NewWave != null)
		{
			// No reward is paid for the first wave of a run, since _waveIndex is 1 then. After
			// that the reward is 5 + 2 * index, so index 6 pays 17 coins. The whole block runs
			// only when a NewWave listener is set.
			int waveReward = (this._waveIndex > 1) ? (COINS_BASE_START + this._currentWaveEndlessIndex * COINS_BASE_PER_LEVEL) : 0;
			Game.playerCoins.add(waveReward, false);
			Game.playerEndlessScores.levelCoinsRewards += waveReward;
			Game.playerEndlessScores.waveIdx = this._currentWaveEndlessIndex;
			Game.data.rewardsEndless = (int)Game.data.rewardsEndless + waveReward;
			Game.TrueLevelManager.NewWave(this._currentWave, this._currentWaveEndlessIndex, waveReward);
		}
		// After this line, Game.data.wavesEndless names the next wave to play, one past the wave
		// that was just generated.
		Game.data.wavesEndless = ++this._currentWaveEndlessIndex;
		// The check compares against the incremented value but stores one less, which is the wave
		// just generated. For example, a max of 5 and a generated wave 6 give an index of 7, so
		// the max becomes 6.
		if ((int)Game.data.wavesEndlessMax < this._currentWaveEndlessIndex)
		{
			Game.data.wavesEndlessMax = this._currentWaveEndlessIndex - 1;
		}
	}
	/// <summary>
	/// Only Lose maps to Lost. Every other state, None included, reports InProgress, so this method
	/// never returns Win.
	/// </summary>
	public LevelState state()
	{
		if (this._currentState != endlessLevelStates.Lose)
		{
			return LevelState.InProgress;
		}
		return LevelState.Lost;
	}
	public LevelConfig getConfig()
	{
		return this._endlessConfig;
	}
	public void Update(float deltaTime)
	{
		if (this._currentState == endlessLevelStates.None)
		{
			return;
		}
		// The cooldown also grows while the level waits for a wave to be cleared, and SelectWave
		// does not reset it. So if the wait lasted longer than SPAWN_DELAY, the first single spawn
		// of the next wave happens on the next frame.
		this._spawnCooldown += deltaTime;
		switch (this._currentState)
		{
		case endlessLevelStates.WaitForEnemiesEliminated:
			// Both totals are cumulative since clear, not per wave. The next wave starts once
			// eliminations have caught up with all spawns.
			if (this.totalEnemiesSpawned <= this.totalEnemiesEliminated)
			{
				this.SelectWave();
			}
			break;
		case endlessLevelStates.SpawnNewEnemy:
			if (this._currentWave.isGroup)
			{
				this.SpawnGroup();
			}
			else
			{
				this.SpawnSingle();
			}
			break;
		case endlessLevelStates.EnemiesEliminated:
			break;
		case endlessLevelStates.Lose:
			break;
		default:
			Debug.LogError("Unknown error");
			break;
		}
	}
	private void SpawnSingle()
	{
		// The cooldown is checked before the remaining count. As a result, the switch to waiting
		// also happens only after one more SPAWN_DELAY has passed.
		if (this._spawnCooldown <= this.SPAWN_DELAY)
		{
			return;
		}
		if (this._enemiesLeftToSpawnInWave <= 0)
		{
			this._currentState = endlessLevelStates.WaitForEnemiesEliminated;
			return;
		}
		if (this._currentWave == null)
		{
			Debug.LogError("smgWrong");
			return;
		}
		int count = this._currentWave.enemies.Count;
		// The modulo makes the name cycle through the pool: with a pool of 3 and a count of 10,
		// the entries used are 0, 1, 2, 0, 1 and so on.
		string planeName = this._currentWave.enemies[this._enemyIndex % count];
		// Configs are matched on the text before the first '!', so the "!z" suffix and any config
		// suffix are ignored. First throws if no config matches.
		AircraftConfig config = Config<EnemiesConfig>.instance.aircrafts.First((AircraftConfig x) => x.id.Split(new char[]
		{
			'!'
		})[0] == planeName.Split(new char[]
		{
			'!'
		})[0]);
		IAircraft iAircraft = Game.AircraftSpawner.SpawnEnemy(config, planeName, null, null, 0f);
		this._enemies.Add(iAircraft);
		// Resetting the cooldown here makes the next single spawn wait a full SPAWN_DELAY.
		this._spawnCooldown = 0f;
		iAircraft.Destroyed += this.OnEnemyDestroy;
		this._enemyIndex++;
		this.totalEnemiesSpawned++;
		this._enemiesLeftToSpawnInWave--;
	}
	/// <summary>
	/// Spawns the whole wave in one call. The first enemy becomes the leader on a new spline and
	/// starts a group. Each later enemy is spawned with the leader, placed at the leader's
	/// position, given the leader's speed, and added to the same group's Planes and Invisible
	/// lists.
	/// </summary>
	private void SpawnGroup()
	{
		while (this._enemiesLeftToSpawnInWave > 0)
		{
			if (this._currentWave == null)
			{
				Debug.LogError("smgWrong");
				return;
			}
			int count = this._currentWave.enemies.Count;
			string planeName = this._currentWave.enemies[this._enemyIndex % count];
			if (this._leader == null)
			{
				SplineHolder splineHolder = SplineFactory.instance.CreateSplineHolder("Spline47 - fruit ninja");
				splineHolder.transform.localRotation = Quaternion.identity;
				AircraftConfig config = Config<EnemiesConfig>.instance.aircrafts.First((AircraftConfig x) => x.id.Split(new char[]
				{
					'!'
				})[0] == planeName.Split(new char[]
				{
					'!'
				})[0]);
				IAircraft iAircraft = Game.AircraftSpawner.SpawnEnemy(config, planeName, null, splineHolder, 0f);
				this._leader = iAircraft;
				this._leader.group = new AircraftGroup(this._leader);
				iAircraft.group.Planes.Add(iAircraft);
				iAircraft.group.Invisible.Add(iAircraft);
				this._enemies.Add(iAircraft);
				iAircraft.Destroyed += this.OnEnemyDestroy;
			}
			else
			{
				AircraftConfig config = Config<EnemiesConfig>.instance.aircrafts.First((AircraftConfig x) => x.id.Split(new char[]
				{
					'!'
				})[0] == planeName.Split(new char[]
				{
					'!'
				})[0]);
				IAircraft follower = Game.AircraftSpawner.SpawnEnemy(config, planeName, this._leader, null, 0f);
				if (this._currentWave.offsets.Count<jsonVector2>() >= this._enemyIndex)
				{
					// Offsets are indexed by _enemyIndex - 1, so the follower at enemy index 1
					// takes offsets[0].
					follower.offset = this._currentWave.offsets[this._enemyIndex - 1];
				}
				follower.getTransform.position = this._leader.getTransform.position;
				follower.realPos = this._leader.realPos;
				follower.UpdateBaseMoveSpeed(this._leader.baseMovementSpeed);
				follower.group = this._leader.group;
				follower.group.Planes.Add(follower);
				follower.group.Invisible.Add(follower);
				this._enemies.Add(follower);
				follower.Destroyed += this.OnEnemyDestroy;
			}
			this._enemyIndex++;
			this.totalEnemiesSpawned++;
			this._enemiesLeftToSpawnInWave--;
		}
		this._currentState = endlessLevelStates.WaitForEnemiesEliminated;
		// Clearing the leader makes the next group wave start a new group instead of attaching to
		// this one.
		this._leader = null;
	}
	/// <summary>
	/// Works like SpawnGroup, except the leader is spawned under the name's prefix with "!i"
	/// appended rather than under the pool name itself.
	/// </summary>
	private void SpawnSuperGroup()
	{
		while (this._enemiesLeftToSpawnInWave > 0)
		{
			if (this._currentWave == null)
			{
				Debug.LogError("smgWrong");
				return;
			}
			int count = this._currentWave.enemies.Count;
			string planeName = this._currentWave.enemies[this._enemyIndex % count];
			if (this._leader == null)
			{
				SplineHolder splineHolder = SplineFactory.instance.CreateSplineHolder("Spline47 - fruit ninja");
				splineHolder.transform.localRotation = Quaternion.identity;
				AircraftConfig config = Config<EnemiesConfig>.instance.aircrafts.First((AircraftConfig x) => x.id.Split(new char[]
				{
					'!'
				})[0] == planeName.Split(new char[]
				{
					'!'
				})[0]);
				IAircraft iAircraft = Game.AircraftSpawner.SpawnEnemy(config, planeName.Split(new char[]
				{
					'!'
				})[0] + "!i", null, splineHolder, 0f);
				this._leader = iAircraft;
				this._leader.group = new AircraftGroup(this._leader);
				iAircraft.group.Planes.Add(iAircraft);
				iAircraft.group.Invisible.Add(iAircraft);
				this._enemies.Add(iAircraft);
				iAircraft.Destroyed += this.OnEnemyDestroy;
			}
			else
			{
				AircraftConfig config = Config<EnemiesConfig>.instance.aircrafts.First((AircraftConfig x) => x.id.Split(new char[]
				{
					'!'
				})[0] == planeName.Split(new char[]
				{
					'!'
				})[0]);
				IAircraft follower = Game.AircraftSpawner.SpawnEnemy(config, planeName, this._leader, null, 0f);
				if (this._currentWave.offsets.Count<jsonVector2>() >= this._enemyIndex)
				{
					follower.offset = this._currentWave.offsets[this._enemyIndex - 1];
				}
				follower.getTransform.position = this._leader.getTransform.position;
				follower.realPos = this._leader.realPos;
				follower.UpdateBaseMoveSpeed(this._leader.baseMovementSpeed);
				follower.group = this._leader.group;
				follower.group.Planes.Add(follower);
				follower.group.Invisible.Add(follower);
				this._enemies.Add(follower);
				follower.Destroyed += this.OnEnemyDestroy;
			}
			this._enemyIndex++;
			this.totalEnemiesSpawned++;
			this._enemiesLeftToSpawnInWave--;
		}
		this._currentState = endlessLevelStates.WaitForEnemiesEliminated;
		this._leader = null;
	}
	private void spawnSuperPlane()
	{
	}
	/// <summary>
	/// Waits t seconds and then calls spawnSuperPlane. restart starts it, and clear stops it
	/// through _crt.
	/// </summary>
	private IEnumerator delaySpawnSuperPlane(float t)
	{
		yield return new WaitForSeconds(t);
		this.spawnSuperPlane();
		yield break;
	}
	/// <summary>
	/// Each Destroyed event removes the enemy and counts one elimination, which
	/// WaitForEnemiesEliminated compares with totalEnemiesSpawned.
	/// </summary>
	public void OnEnemyDestroy(IAircraft e)
	{
		this._enemies.Remove(e);
		this.totalEnemiesEliminated++;
	}
	private IAircraft superPlane;
	private Coroutine _crt;
	private const int COINS_BASE_PER_LEVEL = 2;
	private const int COINS_BASE_START = 5;
	private LevelConfig _endlessConfig;
	private float _spawnCooldown;
	private int _enemiesLeftToSpawnInWave;
	private endlessLevelStates _currentState;
	private List<IAircraft> _enemies;
	/// <summary>
	/// Waves selected since the last clear. It only decides whether SelectWave pays a reward.
	/// </summary>
	private int _waveIndex;
	/// <summary>
	/// Position within the current wave. It cycles the name pool and picks group offsets, and
	/// SelectWave resets it.
	/// </summary>
	private int _enemyIndex;
	/// <summary>
	/// Drives the tier, count, reward and spawn delay, and SelectWave writes it back to Game.data.
	/// </summary>
	private int _currentWaveEndlessIndex;
	private LevelWave _currentWave;
	private IAircraft _leader;

	public IAircraft boss { get; private set; }
}
