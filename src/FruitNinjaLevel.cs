/*
 * Runs a wave-based level in which enemies are spawned and must all be eliminated. restart clears
 * leftover enemies and counters, loads wave 0 and enters the spawning state; Update must then be
 * called each frame, because nothing moves while the state is still None. A non-group wave spawns
 * one enemy per SPAWN_DELAY, while a group wave spawns all its enemies in one frame behind a
 * leader on a new spline. Each spawned plane's Destroyed event feeds OnEnemyDestroy, whose
 * counters let Update move to the next wave once every spawned enemy is gone, and to Victory after
 * the last wave.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FruitNinjaLevel : ILevel
{
    protected LevelConfig _currentConfig;
    /// <summary>
    /// Adds up elapsed level time in Update and is reset only by clear.
    /// </summary>
    protected float _timeSpand = 0f;
    /// <summary>
    /// Seconds since the last single spawn; SpawnSingle compares it with SPAWN_DELAY and sets it
    /// back to zero after each spawn.
    /// </summary>
    protected float _spawnCooldown = 0f;
    /// <summary>
    /// Enemies still to spawn in the current wave: set from the wave's count in SelectWave and
    /// lowered by one per spawn.
    /// </summary>
    int _enemiesLeftToSpawnInWave;
    int _enemiesEliminatedInWave;

    public int totalEnemiesSpawned { get; private set; }
    public int totalEnemiesEliminated { get; private set; }
    public bool isLevelStarted { get; private set; }
    public bool isWon { get; set; }

    protected basicLevelStates _currentState;
    List<IAircraft> _enemies;
    int _waveIndex;
    int _enemyIndex;
    LevelWave _currentWave;

    /// <summary>
    /// Minimum gap between single spawns: 0.05 s while the player base's instaWin flag is set,
    /// otherwise 1.5 s.
    /// </summary>
    public float SPAWN_DELAY
    {
        get
        {
            if (Game.playerBase.instaWin)
                return 0.05f;
            else
                return 1.5f;
        }
    }

    public FruitNinjaLevel(LevelConfig config)
    {
        _currentConfig = config;
        _currentState = basicLevelStates.None;
    }

    void DestroyEnemies()
    {
        // The null check covers a clear before any list exists; after it, the list is always
        // replaced with a fresh empty one.
        if (_enemies != null && _enemies.Count > 0)
        {
            foreach (IAircraft plane in _enemies)
            {
                plane.DestrWithCleanRockets();
                GameObject.Destroy(plane.getGameObject);
            }
        }

        _enemies = new List<IAircraft>();
    }

    /// <summary>
    /// Resets counters and wave position but leaves _currentState as it is, so restart sets the
    /// state afterwards.
    /// </summary>
    public void clear()
    {
        DestroyEnemies();
        _timeSpand = 0f;
        totalEnemiesSpawned = 0;
        totalEnemiesEliminated = 0;
        _enemiesLeftToSpawnInWave = 0;
        _enemiesEliminatedInWave = 0;
        _waveIndex = 0;
        _enemyIndex = 0;
        isLevelStarted = false;
    }

    public void restart()
    {
        clear();

        // Wave 0 is loaded because clear has just zeroed _waveIndex.
        SelectWave();
        _currentState = basicLevelStates.SpawnNewEnemy;
        isLevelStarted = true;
    }

    private void SelectWave()
    {
        // The caller must keep _waveIndex within the waves list; Update checks the count before
        // calling this again.
        _currentWave = _currentConfig.waves[_waveIndex];
        _enemiesLeftToSpawnInWave = _currentWave.count;
        _enemyIndex = 0;
        _currentState = basicLevelStates.SpawnNewEnemy;

        if (Game.TrueLevelManager.NewWave != null)
            Game.TrueLevelManager.NewWave(_currentWave, _waveIndex, 0);
    }



    public LevelState state()
    {
        // Only Victory and Lose end the level; every other internal state reports InProgress.
        switch (_currentState)
        {
            case basicLevelStates.Victory:
                return LevelState.Win;
            case basicLevelStates.Lose:
                return LevelState.Lost;
            default:
                return LevelState.InProgress;
        }
    }

    public LevelConfig getConfig()
    {
        return _currentConfig;
    }

    public void Update(float deltaTime)
    {
        // The state stays None until restart runs, so nothing advances or spawns before that.
        if (_currentState == basicLevelStates.None)
            return;

        _timeSpand += deltaTime;
        _spawnCooldown += deltaTime;

        // Victory as soon as eliminations reach the config's totalEnemies, checked before any wave
        // logic.
        if (_currentConfig.totalEnemies == totalEnemiesEliminated)
        {
            _currentState = basicLevelStates.Victory;
            return;
        }

        switch (_currentState)
        {
            case basicLevelStates.WaitForEnemiesEliminated:
                Debug.Log("!!! FIX THIS");
                // Advance only when every enemy spawned so far has been destroyed; for example, 8
                // spawned and 7 eliminated keeps waiting.
                if (totalEnemiesSpawned == totalEnemiesEliminated)
                {
                    _waveIndex++;
                    if (_currentConfig.waves.Count > _waveIndex)
                        SelectWave();
                    else
                    {
                        _currentWave = null;
                        _currentState = basicLevelStates.Victory;
                    }
                }
                break;
            case basicLevelStates.SpawnNewEnemy:
                if (_currentWave.isGroup)
                    SpawnGroup();
                else
                    SpawnSingle();
                break;
            case basicLevelStates.EnemiesEliminated:
                break;
            case basicLevelStates.Victory:
                break;
            case basicLevelStates.Lose:
                break;
            default:
                Debug.LogError("unk error");
                break;
        }
    }

    IAircraft _leader;

    void SpawnSingle()
    {
        // The cooldown gate comes first, so even the switch to waiting after a wave's last enemy
        // happens only once the delay has passed.
        if (_spawnCooldown > SPAWN_DELAY)
        {
            if (_enemiesLeftToSpawnInWave <= 0)
            {
                _currentState = basicLevelStates.WaitForEnemiesEliminated;
                return;
            }
            // Stops spawning at the config total even if the wave's own count is larger.
            if (totalEnemiesSpawned == _currentConfig.totalEnemies)
            {
                Debug.Log("smgWrong");
                _currentState = basicLevelStates.WaitForEnemiesEliminated;
                return;
            }
            if (_currentWave == null)
            {
                Debug.LogError("smgWrong");
                return;
            }

            int enemiesCount = _currentWave.enemies.Count;
            // Names cycle through the wave's list: with 3 names and a count of 5, indices 0 to 4
            // pick names 0, 1, 2, 0, 1.
            string planeName = _currentWave.enemies[_enemyIndex % enemiesCount];
            // The config is matched on the text before the first '!' in both ids, while the full
            // planeName is still passed to the spawner.
            AircraftConfig sameAircraftConfig = Config<EnemiesConfig>.instance.aircrafts.First(x => x.id.Split('!')[0] == planeName.Split('!')[0]);
            IAircraft plane = Game.AircraftSpawner.SpawnEnemy(sameAircraftConfig, planeName); //enemy type
            plane.Disarm();
            _enemies.Add(plane);
            _spawnCooldown = 0f;
            // This subscription is what lets OnEnemyDestroy update the counters behind the wave
            // and victory checks.
            plane.Destroyed += OnEnemyDestroy;
            _enemyIndex++;
            totalEnemiesSpawned++;
            _enemiesLeftToSpawnInWave--;
        }
    }

    void SpawnGroup()
    {
        // Unlike single spawns, the whole wave is created within one frame and ignores the
        // cooldown.
        while (_enemiesLeftToSpawnInWave > 0)
        {
            if (_currentWave == null)
            {
                Debug.LogError("smgWrong");
                return;
            }
            int enemiesCount = _currentWave.enemies.Count;
            string planeName = _currentWave.enemies[_enemyIndex % enemiesCount];


            // The first enemy of a group gets a new spline and becomes the leader; later ones are
            // passed that leader when spawned.
            if (_leader == null)
            {
                SplineHolder spline = SplineFactory.instance.CreateSplineHolder("Spline47 - fruit ninja");
                spline.allowFlip = true;
                spline.MaxRotation = 30f;
                spline.transform.localRotation = Quaternion.identity;

                AircraftConfig sameAircraftConfig = Config<EnemiesConfig>.instance.aircrafts.First(x => x.id.Split('!')[0] == planeName.Split('!')[0]);
                IAircraft plane = Game.AircraftSpawner.SpawnEnemy(sameAircraftConfig, planeName, null, spline); //enemy type

                _leader = plane;
                Debug.Log("make sharing speed");
                plane.Disarm();
                _enemies.Add(plane);
                plane.Destroyed += OnEnemyDestroy;
            }
            else
            {
                AircraftConfig sameAircraftConfig = Config<EnemiesConfig>.instance.aircrafts.First(x => x.id.Split('!')[0] == planeName.Split('!')[0]);
                IAircraft plane = Game.AircraftSpawner.SpawnEnemy(sameAircraftConfig, planeName, _leader); //enemy type
                plane.Disarm();
                // Follower offsets lag one behind the enemy index because the leader took index 0:
                // with 3 offsets, enemies 1 to 3 get offsets 0 to 2 and enemy 4 keeps its default.
                if (_currentWave.offsets.Count() >= _enemyIndex) //offset technical isues
                    plane.offset = _currentWave.offsets[_enemyIndex-1];

                // Followers start at the leader's position, both transform and realPos, and take
                // its base movement speed.
                plane.getTransform.position = _leader.getTransform.position;
                plane.realPos = _leader.realPos;
                plane.UpdateBaseMoveSpeed(_leader.baseMovementSpeed);
                _enemies.Add(plane);
                plane.Destroyed += OnEnemyDestroy;
            }
            _enemyIndex++;
            totalEnemiesSpawned++;
            _enemiesLeftToSpawnInWave--;
        }
        _currentState = basicLevelStates.WaitForEnemiesEliminated;
        // Clearing the leader makes the next group wave build its own spline and leader.
        _leader = null;
    }

    /// <summary>
    /// Removing the plane from the list keeps DestroyEnemies from handling it again; the counters
    /// feed the checks in Update.
    /// </summary>
    public void OnEnemyDestroy(IAircraft e)
    {
        _enemies.Remove(e);
        totalEnemiesEliminated++;
        _enemiesEliminatedInWave++;
    }


}
