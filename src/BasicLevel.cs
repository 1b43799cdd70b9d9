/*
 * Runs one level as a state machine that Update advances every frame. Enemies come in waves,
 * either one at a time on a cooldown or a whole formation at once, and the level waits until every
 * spawned enemy is eliminated before the next wave. After the last wave it optionally shows a mid
 * story and spawns a boss, and otherwise declares victory. The state starts as None, so Update
 * does nothing until restart clears the previous run, selects wave 0 and schedules a delayed super
 * plane on the level manager. Enemies report back through their Destroyed event to OnEnemyDestroy,
 * whose counter Update compares with the spawn counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

public class BasicLevel : ILevel
{
    #region Internal vars

    /// <summary>
    /// Helper plane spawned through the enemy spawner; its own Destroyed handler sets this back to
    /// null, which lets a later wave spawn another one.
    /// </summary>
    IAircraft superPlane;
    /// <summary>
    /// Handle of the delayed super plane coroutine, kept so clear can stop it on the level manager.
    /// </summary>
    private Coroutine _crt;
    private LevelConfig _currentConfig;
    /// <summary>
    /// Seconds accumulated since the last single spawn; SpawnSingle compares it with SPAWN_DELAY.
    /// </summary>
    private float _spawnCooldown;

    /// <summary>
    /// Set from the wave's count in SelectWave and decremented once per spawned plane.
    /// </summary>
    private int _enemiesLeftToSpawnInWave;
    private basicLevelStates _currentState;
    /// <summary>
    /// Live enemies, including the boss; OnEnemyDestroy removes each one as it is destroyed.
    /// </summary>
    private List<IAircraft> _enemies;
    private IAircraft _boss;

    #endregion

    #region Scene vars

    private int _waveIndex; // wave counter, not enemy counter
    /// <summary>
    /// Position within the current wave. It is taken modulo the wave's enemy list to pick plane
    /// names, and minus one to pick formation offsets.
    /// </summary>
    private int _enemyIndex;
    private LevelWave _currentWave;

    /// <summary>
    /// First plane of a formation, which the other planes follow; it is reset to null once a group
    /// finishes so the next group gets a new leader.
    /// </summary>
    private IAircraft _leader;
    private FriendlyAircraftManager friendlyAircraftManager;

    #endregion

    /// <summary>
    /// The state stays None here, so Update is inert until restart is called.
    /// </summary>
    public BasicLevel(LevelConfig config)
    {
        _currentConfig = config;
        _currentState = basicLevelStates.None;
        friendlyAircraftManager = new FriendlyAircraftManager(_currentConfig);
    }

    public int totalEnemiesSpawned { get; private set; } = 0;
    public int totalEnemiesEliminated { get; private set; } = 0;

    public bool isLevelStarted { get; private set; } = false;
    public bool isWon { get; set; }

    /// <summary>
    /// Seconds between single spawns, shrinking as the level number grows: level 3 gives 2.5, level
    /// 7 gives 2, level 11 gives 1.5, and levels 1 and 2 give 3. instaWin overrides all of these.
    /// </summary>
    public float SPAWN_DELAY
    {
        get
        {
            if (Game.playerBase.instaWin)
            {
                return 0.05f;
            }

            if (_currentConfig.number > 10)
            {
                return 1.5f;
            }

            if (_currentConfig.number > 6)
            {
                return 2f;
            }


            if (_currentConfig.number > 2)
            {
                return 2.5f;
            }


            return 3f;
        }
    }

    public IAircraft boss
    {
        get { return _boss; }
    }


    /// <summary>
    /// Handlers are nulled before each enemy is destroyed, so OnEnemyDestroy cannot count it or
    /// remove it from the list being enumerated.
    /// </summary>
    public void clear()
    {
        if (_enemies != null && _enemies.Count != 0)
        {
            foreach (IAircraft e in _enemies)
            {
                e.Destroyed = null;
                e.DestrWithCleanRockets();
                GameObject.Destroy(e.getGameObject);
            }
        }

        // Friendly aircraft survive a won level and are only cleared after a loss.
        if (!isWon)
        {
            friendlyAircraftManager.clear();
        }

        // On a win the super plane is killed through the normal damage path with infinite damage
        // from a player base weapon; on a loss it is destroyed directly.
        if (superPlane != null)
        {
            if (isWon)
            {
                superPlane.ReceiveDamage(new ProjectileWeapon(Game.playerBase.gameObject, Config<WeaponsConfig>.instance.regular[0]), null, float.PositiveInfinity);
            }
            else
            {
                superPlane.DestrWithCleanRockets();
                GameObject.Destroy(superPlane.getGameObject);
            }
        }

        if (_crt != null)
        {
            Game.TrueLevelManager.StopCoroutine(_crt);
            _crt = null;
        }

        // A fresh list replaces the old one instead of calling Clear. The old enemies' Destroyed
        // handlers were dropped above, so their later destruction does not affect the new level.
        _enemies = new List<IAircraft>();
        _spawnCooldown = 0;

        superPlane = null;
        totalEnemiesSpawned = 0;
        totalEnemiesEliminated = 0;

        _enemiesLeftToSpawnInWave = 0;

        // scene vars
        _waveIndex = 0; // wave counter, not enemy counter  
        _enemyIndex = 0;
        isLevelStarted = false;

        // Unity's implicit bool conversion on the GameObject is false once it has been destroyed,
        // so an already destroyed boss is skipped.
        if (_boss != null && _boss.getGameObject)
        {
            GameObject.Destroy(_boss.getGameObject);
        }

        _boss = null;
    }

    /// <summary>
    /// Friendly aircraft are cleared explicitly because clear keeps them after a win. clear must
    /// run before SelectWave, since it resets _waveIndex to 0. The super plane is attempted 8
    /// seconds after start.
    /// </summary>
    public void restart()
    {
        friendlyAircraftManager.clear();

        clear();
        SelectWave();
        _crt = Game.TrueLevelManager.StartCoroutine(delaySpawnSuperPlane(8));
        isLevelStarted = true;
    }

    /// <summary>
    /// Loads waves[_waveIndex], so the index must be in range; Update checks the wave count before
    /// calling this. The state then becomes SpawnNewEnemy and NewWave listeners get the wave and
    /// its index.
    /// </summary>
    void SelectWave()
    {
        _currentWave = _currentConfig.waves[_waveIndex];
        _enemiesLeftToSpawnInWave = _currentWave.count;
        _enemyIndex = 0;
        _currentState = basicLevelStates.SpawnNewEnemy;
        if (Game.TrueLevelManager.NewWave != null)
        {
            Game.TrueLevelManager.NewWave.Invoke(_currentWave, _waveIndex, 0);
        }
    }

    /// <summary>
    /// Every internal state other than Victory and Lose counts as in progress.
    /// </summary>
    public LevelState state()
    {
        switch (_currentState)
        {
            case basicLevelStates.Victory: return LevelState.Win;
            case basicLevelStates.Lose: return LevelState.Lost;
            default: return LevelState.InProgress;
        }
    }

    #region Get config

    public LevelConfig getConfig()
    {
        return _currentConfig;
    }

    #endregion

    #region Update states

    /// <summary>
    /// The cooldown grows in every active state, not only while spawning, and SelectWave does not
    /// reset it. So after a long wait, the first single spawn of the next wave can happen on its
    /// first frame.
    /// </summary>
    public void Update(float deltaTime)
    {
        if (_currentState == basicLevelStates.None)
        {
            return;
        }

        _spawnCooldown += deltaTime;

        friendlyAircraftManager.checkHpForAidJet(totalEnemiesSpawned, _boss != null);

        switch (_currentState)
        {
            case basicLevelStates.WaitForEnemiesEliminated:
                // Both totals are cumulative for the whole level. For example, with a 3-plane wave
                // followed by a 2-plane wave, the second wave completes when the counts reach 5
                // and 5.
                if (totalEnemiesSpawned <= totalEnemiesEliminated)
                {
                    _waveIndex++;
                    if (_currentConfig.waves.Count > _waveIndex)
                    {
                        // The super plane is attempted after the index has moved to the next wave,
                        // so its last-wave guard sees the new index.
                        spawnSuperPlane();
                        SelectWave();
                    }
                    else if (!string.IsNullOrEmpty(_currentConfig.bossPlane))
                    {
                        _currentWave = null;
                        _currentState = basicLevelStates.ShowPlot;
                    }
                    else
                    {
                        _currentState = basicLevelStates.Victory;
                    }
                }

                break;
            case basicLevelStates.SpawnNewEnemy:
                if (_currentWave.isGroup)
                {
                    SpawnGroup();
                }
                else
                {
                    SpawnSingle();
                }

                break;
            case basicLevelStates.EnemiesEliminated:
                break;
            case basicLevelStates.Victory:
                break;
            case basicLevelStates.Lose:
                break;
            case basicLevelStates.ShowPlot:
                // The plot's close callback is what moves the state to BossPhase; without a mid
                // story the boss phase starts at once.
                if (_currentConfig.midStory != null)
                {
                    Game.sound.PlayCombatMusic(true);
                    Game.ui.plot.show(() => { _currentState = basicLevelStates.BossPhase; },
                        _currentConfig.midStory);
                }
                else
                {
                    _currentState = basicLevelStates.BossPhase;
                }

                break;
            // SpawnBoss runs every frame in this state but returns early once the boss exists.
            case basicLevelStates.BossPhase:
                SpawnBoss();
                break;
            default:
                Debug.LogError("Unknown error");
                break;
        }
    }

    /// <summary>
    /// The boss config is matched by exact id, unlike regular enemies, and First throws if no
    /// config matches. OnEnemyDestroy counts the boss kill. The second handler stops the low ammo
    /// and HP alarms and sets Victory only while the player base is still active.
    /// </summary>
    void SpawnBoss()
    {
        if (_boss != null)
        {
            return;
        }

        AircraftConfig planeConfig =
            Config<EnemiesConfig>.instance.aircrafts.First(x => x.id == _currentConfig.bossPlane);
        _boss = AircraftFactory.instance.CreateAircraft(_currentConfig.bossPlane);
        _boss.InitializeAircraft(planeConfig, null, 1);
        _boss.Destroyed += OnEnemyDestroy;
        _boss.Destroyed += (e =>
        {
            if (!Game.sound.isFadingAmmoAlarm)
            {
                Game.sound.isFadingAmmoAlarm = true;
                Game.ui.hud.landscapePanel.lowAmmo.SetActive(false);
            }

            if (!Game.sound.isFadingHPAlarm)
            {
                Game.sound.isFadingHPAlarm = true;
            }

            if (Game.playerBase != null && Game.playerBase.isActiveAndEnabled)
            {
                _currentState = basicLevelStates.Victory;
            }
        });
        _enemies.Add(_boss);
    }

    /// <summary>
    /// Spawns at most one enemy per call and only once the cooldown exceeds SPAWN_DELAY. The switch
    /// to waiting happens one extra delay after the last spawn: a 2-plane wave spawns, spawns
    /// again, and then after another delay the state moves to WaitForEnemiesEliminated.
    /// </summary>
    void SpawnSingle()
    {
        if (_spawnCooldown > SPAWN_DELAY)
        {
            if (_enemiesLeftToSpawnInWave <= 0)
            {
                _currentState = basicLevelStates.WaitForEnemiesEliminated;
                return;
            }

            // Level-wide cap: reaching totalEnemies ends spawning for the wave even if it still
            // has planes left.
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

            int count = _currentWave.enemies.Count;

            // Names cycle through the wave's list: with ["a", "b"] and _enemyIndex 3 the pick is
            // "b". The config is matched on the part before the first '!', while the spawner gets
            // the full name.
            string planeName = _currentWave.enemies[_enemyIndex % count];
            AircraftConfig config =
                Config<EnemiesConfig>.instance.aircrafts.First(x => x.id.Split('!')[0] == planeName.Split('!')[0]);

            IAircraft enemy = Game.AircraftSpawner.SpawnEnemy(config, planeName);
            _enemies.Add(enemy);

            _spawnCooldown = 0;
            enemy.Destroyed += OnEnemyDestroy;

            _enemyIndex++;
            totalEnemiesSpawned++;
            _enemiesLeftToSpawnInWave--;
        }
    }

    /// <summary>
    /// Spawns the whole wave in a single call. The first plane becomes the leader on a newly
    /// created spline, and the rest follow it in one AircraftGroup. Levels numbered 26 and above
    /// use SpawnSuperGroup.
    /// </summary>
    void SpawnGroup()
    {
        if (_currentConfig.number >= 26)
        {
            SpawnSuperGroup();
            return;
        }

        while (_enemiesLeftToSpawnInWave > 0)
        {
            if (_currentWave == null)
            {
                Debug.LogError("smgWrong");
                return;
            }

            int count = _currentWave.enemies.Count;

            string planeName = _currentWave.enemies[_enemyIndex % count];
            if (_leader == null)
            {
                SplineHolder spline = SplineFactory.instance.CreateSplineHolder("Spline47 - fruit ninja");
                spline.transform.localRotation = Quaternion.identity;
                AircraftConfig config =
                    Config<EnemiesConfig>.instance.aircrafts.First(x =>
                        x.id.Split('!')[0] == planeName.Split('!')[0]);

                IAircraft enemy = Game.AircraftSpawner.SpawnEnemy(config, planeName, null, spline);
                _leader = enemy;
                _leader.group = new AircraftGroup(_leader);
                enemy.group.Planes.Add(enemy);
                enemy.group.Invisible.Add(enemy);
                _enemies.Add(enemy);
                enemy.Destroyed += OnEnemyDestroy;
            }
            else
            {
                AircraftConfig config =
                    Config<EnemiesConfig>.instance.aircrafts.First(x =>
                        x.id.Split('!')[0] == planeName.Split('!')[0]);
                IAircraft enemy = Game.AircraftSpawner.SpawnEnemy(config, planeName, _leader);

                // Followers start at _enemyIndex 1, so the second plane takes offsets[0] and the
                // fourth takes offsets[2].
                if (_currentWave.offsets.Count() >= _enemyIndex)
                {
                    enemy.offset = _currentWave.offsets[_enemyIndex - 1];
                }

                // Followers copy the leader's position, real position and base speed so the
                // formation starts together.
                enemy.getTransform.position = _leader.getTransform.position;

                enemy.realPos = _leader.realPos;
                enemy.UpdateBaseMoveSpeed(_leader.baseMovementSpeed);
                enemy.group = _leader.group;
                enemy.group.Planes.Add(enemy);
                enemy.group.Invisible.Add(enemy);
                _enemies.Add(enemy);
                enemy.Destroyed += OnEnemyDestroy;
            }

            _enemyIndex++;
            totalEnemiesSpawned++;
            _enemiesLeftToSpawnInWave--;
        }

        // Spawning is finished for this wave; clearing the leader makes the next group build its
        // own.
        _currentState = basicLevelStates.WaitForEnemiesEliminated;
        _leader = null;
    }

    /// <summary>
    /// Same formation logic as SpawnGroup, except the leader is spawned under its name prefix plus
    /// "!i". For example, "jet!a" becomes "jet!i".
    /// </summary>
    void SpawnSuperGroup()
    {
        while (_enemiesLeftToSpawnInWave > 0)
        {
            if (_currentWave == null)
            {
                Debug.LogError("smgWrong");
                return;
            }

            int count = _currentWave.enemies.Count;

            string planeName = _currentWave.enemies[_enemyIndex % count];
            if (_leader == null)
            {
                SplineHolder spline = SplineFactory.instance.CreateSplineHolder("Spline47 - fruit ninja");
                spline.transform.localRotation = Quaternion.identity;
                AircraftConfig config =
                    Config<EnemiesConfig>.instance.aircrafts.First(x =>
                        x.id.Split('!')[0] == planeName.Split('!')[0]);

                IAircraft enemy = Game.AircraftSpawner.SpawnEnemy(config, planeName.Split('!')[0] + "!i", null, spline);
                _leader = enemy;
                _leader.group = new AircraftGroup(_leader);
                enemy.group.Planes.Add(enemy);
                enemy.group.Invisible.Add(enemy);
                _enemies.Add(enemy);
                enemy.Destroyed += OnEnemyDestroy;
            }
            else
            {
                AircraftConfig config =
                    Config<EnemiesConfig>.instance.aircrafts.First(x =>
                        x.id.Split('!')[0] == planeName.Split('!')[0]);
                IAircraft enemy = Game.AircraftSpawner.SpawnEnemy(config, planeName, _leader);

                if (_currentWave.offsets.Count() >= _enemyIndex)
                {
                    enemy.offset = _currentWave.offsets[_enemyIndex - 1];
                }

                enemy.getTransform.position = _leader.getTransform.position;

                enemy.realPos = _leader.realPos;
                enemy.UpdateBaseMoveSpeed(_leader.baseMovementSpeed);
                enemy.group = _leader.group;
                enemy.group.Planes.Add(enemy);
                enemy.group.Invisible.Add(enemy);
                _enemies.Add(enemy);
                enemy.Destroyed += OnEnemyDestroy;
            }

            _enemyIndex++;
            totalEnemiesSpawned++;
            _enemiesLeftToSpawnInWave--;
        }

        _currentState = basicLevelStates.WaitForEnemiesEliminated;
        _leader = null;
    }

    /// <summary>
    /// Skipped when no super plane is configured, one is still alive, or the current wave is the
    /// last.
    /// </summary>
    void spawnSuperPlane()
    {
        if (string.IsNullOrEmpty(_currentConfig.superPlane))
        {
            return;
        }

        if (superPlane != null)
        {
            return;
        }

        if (_waveIndex == _currentConfig.waves.Count - 1)
        {
            return;
        }

        float minHPforAidJetToSpawn = 0.0f;
        // The HP threshold comes from a SurviveUntilEnd quest parameter, and the last matching
        // quest wins. If none is found, 0.75 is used.
        foreach (IQuestObjective o in Game.QuestManager.activeQuests)
        {
            if (o.questType == QuestType.SurviveUntilEnd)
            {
                minHPforAidJetToSpawn = o.intQParam;
            }
        }

        if (Mathf.Approximately(minHPforAidJetToSpawn, 0.0f))
        {
            minHPforAidJetToSpawn = 0.75f;
        }

        // The plane spawns only when the base's HP is strictly above the threshold.
        if (!(Game.playerBase.hp > minHPforAidJetToSpawn))
        {
            return;
        }

        SplineHolder spline = SplineFactory.instance.CreateSplineHolder("Spline50 - special");
        spline.MaxRotation = 40;
        spline.allowFlip = true;
        spline.transform.localRotation = Quaternion.identity;

        AircraftConfig config =
            Config<EnemiesConfig>.instance.aircrafts.First(x =>
                x.id.Split('!')[0] == _currentConfig.superPlane.Split('!')[0]);
        superPlane = Game.AircraftSpawner.SpawnEnemy(config, _currentConfig.superPlane, null, spline);

        // apply bonus
        Upgrade upg = null;
        // plane1!i and chopper1!i get identical bonuses (damage 0.5, speed 1); any other super
        // plane gets speed 0.2. The upgrade is applied to both the plane and its current weapon.
        if (_currentConfig.superPlane == "plane1!i")
        {
            upg = new Upgrade {
                name = "super jet power",
                upgradeNameId = "id_super jet power",
                duration = 0, MaxStackCount = 1, ModificatorList = new List<ModModificator> {
                    new ModModificator { Multiply = 0.5f, Property = ModStats.Damage, name = "damage boost" },
                    new ModModificator { Multiply = 1f, Property = ModStats.Speed, name = "speed boost" }
                },
            };
        }
        else if (_currentConfig.superPlane == "chopper1!i")
        {
            upg = new Upgrade {
                name = "super jet power",
                upgradeNameId = "id_super jet power",
                duration = 0, MaxStackCount = 1, ModificatorList = new List<ModModificator> {
                    new ModModificator { Multiply = 0.5f, Property = ModStats.Damage, name = "damage boost" },
                    new ModModificator { Multiply = 1f, Property = ModStats.Speed, name = "speed boost" } },
            };
        }
        else
        {
            upg = new Upgrade {
                name = "super jet power",
                upgradeNameId = "id_super jet power",
                duration = 0, MaxStackCount = 1, ModificatorList = new List<ModModificator> {
                    new ModModificator { Multiply = 0.5f, Property = ModStats.Damage, name = "damage boost" },
                    new ModModificator { Multiply = 0.2f, Property = ModStats.Speed, name = "speed boost" } },
            };
        }

        superPlane.upgradeController.AddUpgrade(upg);
        superPlane.currentWeapon.upgradeController.AddUpgrade(upg);

        // Clearing the field on destruction reopens spawnSuperPlane's one-at-a-time guard.
        superPlane.Destroyed += ((IAircraft e) =>
        {
            superPlane = null;
        });
    }

    /// <summary>
    /// The guards in spawnSuperPlane are checked when the wait ends, against the wave index and HP
    /// at that moment.
    /// </summary>
    IEnumerator delaySpawnSuperPlane(float t)
    {
        yield return new WaitForSeconds(t);
        spawnSuperPlane();
    }

    #endregion

    /// <summary>
    /// Both effects feed Update. The list removal keeps clear from touching dead enemies, and the
    /// counter is what WaitForEnemiesEliminated compares with totalEnemiesSpawned.
    /// </summary>
    public void OnEnemyDestroy(IAircraft e)
    {
        _enemies.Remove(e);
        totalEnemiesEliminated++;
    }
}
