/*
 * Runs a timed survival level that spawns enemies from the config's first wave until the time runs
 * out, then removes the remaining enemies one by one and reports Victory. restart resets the state
 * and counters, and Update drives a state machine each frame unless the game is paused, the level
 * has not started or the player base is dead. The level clock runs for the config duration plus 2
 * s. The remaining-time display and the final countdown ticks with their sound only begin after
 * the first 2 s.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class SurvivalLevel : ILevel
{
    public const float FINAL_COUNTDOWN = 5f;
    public const float ENEMIES_DESTROY_PERIOD = 0.15f;
    /// <summary>
    /// Timer for the staggered removal; both destroying states share it and reset it at each step.
    /// </summary>
    float _enemiesDestroyTime = 0f;

    protected LevelConfig _currentConfig;
    /// <summary>
    /// Elapsed level time; the level ends when it reaches duration + 2 s.
    /// </summary>
    protected float _timeSpent = 0f;
    protected float _spawnCooldown = 0f;

    public int totalEnemiesSpawned { get; private set; }
    public int totalEnemiesEliminated { get; private set; }
    public bool isLevelStarted { get; private set; }
    public bool isWon { get; set; }

    protected SurvivalLevelStates _currentState;
    List<IAircraft> _enemies;
    int _enemyIndex;
    LevelWave _currentWave;

    const float ENEMIES_DESTROY_IN_TURN_INTERVAL = 0.15f; //equal ENEMIES_DESTROY_PERIOD
    /// <summary>
    /// Tracks the countdown ticks; displayCountDown lowers it by one per tick and restart resets
    /// it.
    /// </summary>
    private int prevCountSeconds = (int)FINAL_COUNTDOWN;

    /// <summary>
    /// The spawn gap shrinks with level number: 2.5 s up to level 6, 2 s for levels 7 to 10, 1.5 s
    /// from 11, and 0.05 s under instaWin.
    /// </summary>
    public float SPAWN_DELAY
    {
        get
        {
            if (Game.playerBase.instaWin)
                return 0.05f;
            else if (_currentConfig.number > 10)
                return 1.5f;
            else if (_currentConfig.number > 6)
                return 2f;
            else
                return 2.5f;
        }
    }

    /// <summary>
    /// Update does nothing while paused, before restart sets a state, or after the player base
    /// dies.
    /// </summary>
    bool isLevelStopped { get { return Game.pause || _currentState == SurvivalLevelStates.None || Game.playerBase.isDead; } }

    public SurvivalLevel(LevelConfig config)
    {
        _currentConfig = config;
        _currentState = SurvivalLevelStates.None;
    }

    public void clear()
    {
        if (_enemies != null && _enemies.Count > 0)
        {
            foreach (IAircraft plane in _enemies)
            {
                plane.DestrWithCleanRockets();
                GameObject.Destroy(plane.getGameObject);
            }
        }
        _enemies = new List<IAircraft>();
        _timeSpent = 0f;
        _spawnCooldown = 0f;
        totalEnemiesSpawned = 0;
        totalEnemiesEliminated = 0;
        _enemyIndex = 0;
        isLevelStarted = false;
    }

    public void restart()
    {
        prevCountSeconds = (int)FINAL_COUNTDOWN;

        clear();
        // Only the first wave is used for the whole level.
        _currentWave = _currentConfig.waves.First();
        _currentState = SurvivalLevelStates.SpawnNewEnemy;
        isLevelStarted = true;

        if (Game.TrueLevelManager.NewWave != null)
            Game.TrueLevelManager.NewWave(_currentWave, 0, 0);
    }

    public LevelState state()
    {
        switch (_currentState)
        {
            case SurvivalLevelStates.Victory:
                return LevelState.Win;
            case SurvivalLevelStates.Lose:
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
        if (isLevelStopped)
            return;

        // Under instaWin each frame adds an extra second, so the clock runs out after roughly
        // duration + 2 frames.
        if (Game.playerBase.instaWin)
            _timeSpent += deltaTime + 1;
        else
            _timeSpent += deltaTime;
        _spawnCooldown += deltaTime;

        Game.ui.hud.switchTimePanel(_timeSpent >= 2f);

        displayCountDown();

        switch (_currentState)
        {
            case SurvivalLevelStates.SpawnNewEnemy:
                if (_spawnCooldown > SPAWN_DELAY)
                {
                    if (_currentWave == null)
                    {
                        Debug.LogError("smgWrong");
                        return;
                    }
                    int enemiesCount = _currentWave.enemies.Count;
                    string planeName = _currentWave.enemies[_enemyIndex % enemiesCount];
                    // Matched on the full id, unlike a prefix match; LINQ First throws if no
                    // config has that id.
                    AircraftConfig sameAircraftConfig = Config<EnemiesConfig>.instance.aircrafts.First(x => x.id == planeName);

                    IAircraft plane = Game.AircraftSpawner.SpawnEnemy(sameAircraftConfig, sameAircraftConfig.id); //enemy type
                    _enemies.Add(plane);
                    // The modulo keeps the overshoot: with a 2 s delay and the cooldown at 2.3 s,
                    // 0.3 s carries over and the next spawn comes 1.7 s later.
                    _spawnCooldown = _spawnCooldown % SPAWN_DELAY;
                    _enemyIndex++;
                    totalEnemiesSpawned++;
                    plane.Destroyed += (IAircraft e) =>
                    {
                        _enemies.Remove(e);
                        totalEnemiesEliminated++;
                    };
                }

                // From one second before the end, every frame disarms all enemies, including any
                // spawned just above. With a duration of 30, for example, disarming starts at 31 s
                // and the destroying phase at 32 s.
                if ((_currentConfig.duration + 2f) - 1f <= _timeSpent)
                    disarmEnemies();

                if ((_currentConfig.duration + 2f) <= _timeSpent)
                {
                    _enemiesDestroyTime = 0f;
                    _currentState = SurvivalLevelStates.DestroyingEnemies;
                }
                break;
            case SurvivalLevelStates.DestroyingEnemies:
                // Waits one interval before the first removal.
                _enemiesDestroyTime += deltaTime;
                if (_enemiesDestroyTime >= ENEMIES_DESTROY_IN_TURN_INTERVAL)
                {
                    _enemiesDestroyTime = 0f;
                    _currentState = SurvivalLevelStates.DestroyingEnemiesAfterTimeOut;
                }
                break;
            case SurvivalLevelStates.DestroyingEnemiesAfterTimeOut:
                if (_enemies != null && _enemies.Count > 0)
                {
                    _enemiesDestroyTime += deltaTime;
                    if (_enemiesDestroyTime >= ENEMIES_DESTROY_IN_TURN_INTERVAL)
                    {
                        _enemiesDestroyTime = 0f;
                        // Removing an enemy before the damage call means each step takes the next
                        // one in the list, whatever the damage call triggers.
                        IAircraft enemy = _enemies[0];
                        _enemies.Remove(enemy);
                        // Infinite damage, credited to the player base and using the first regular
                        // weapon config.
                        enemy.ReceiveDamage(new ProjectileWeapon(Game.playerBase.gameObject, Config<WeaponsConfig>.instance.regular[0]), null, float.PositiveInfinity);
                    }
                }
                else
                {
                    // Victory comes only once the list is empty.
                    _currentState = SurvivalLevelStates.Victory;
                }
                break;
            case SurvivalLevelStates.Victory:
                break;
            case SurvivalLevelStates.Lose:
                break;
            default:
                Debug.LogError("Unknown error");
                break;
        }
    }

    private void disarmEnemies()
    {
        for (int i = 0; i < _enemies.Count; i++)
        {
            _enemies[i].currentWeapon.Disarm();
        }
    }

    public void OnEnemyDestroy()
    {
    }

    private void finishingTimeLevel(float seconds)
    {
        // The tick whose truncated remaining time is 1 plays at a higher pitch.
        float pitch = (int)seconds == 1 ? 1.5f : 1f;
        Game.sound.PlaySound(TapSfxType.Timer, pitch);
    }

    private void displayCountDown()
    {
        if (_timeSpent >= 2f)
        {
            // The remaining time counts down from the duration, since the clock ends at duration +
            // 2 s.
            float seconds = (_currentConfig.duration + 2f) - _timeSpent;
            Game.ui.hud.displayLevelRemainingTime(Counter.FormatSeconds((int)seconds));

            // prevCountSeconds starts at 5, so ticks fire as the remaining time drops to 6, 5, 4,
            // 3 and 2 s. After that the next tick would need 1 s or less, which the > 1 check
            // rules out. The truncated values shown are usually 5 down to 1.
            if (seconds <= FINAL_COUNTDOWN + 1f && seconds <= prevCountSeconds + 1 && seconds > 1f)
            {
                --prevCountSeconds;
                finishingTimeLevel(seconds);
                Game.ui.hud.displayFinalCountdown((int)seconds);
            }
        }
    }
}
