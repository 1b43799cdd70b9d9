/*
 * Runs the lifecycle of a single playable level. InitLevel creates the level, rebuilds its quests
 * and shows a pre-level popup whose start action runs prepareForBattle, which schedules a delayed
 * level restart through the showModules coroutine. Each frame Update advances the running level
 * and raises OnLevelEnd on a win or a loss. Start subscribes levelEndHandler to that event; on a
 * win it calls completeLevel, which queues the victory, unlock and story popups, and those popups
 * end in ToMainScreen. currentLevel, previousLevel, _isNewlevel, plot and the cached level title
 * and message are shared across these steps, and RestartFromPause reuses what gatherLevelInfo last
 * built. CompleteLevelData and RewardLevelData carry level figures to popups and event handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;




public class TrueLevelManager : MonoBehaviour
{
    /// <summary>
    /// The running level. levelEndHandler and silentQuit set it to null, and Update does nothing
    /// while it is null.
    /// </summary>
    public ILevel currentLevel { get; private set; }

    /// <summary>
    /// Set to the new level by InitLevel, InitFreezerTutorialLevel and the no-level branches of
    /// InitTutorialLevel and InitBossLevel. It survives the end of a level: levelEndHandler reads
    /// its state, RestartFromPause restores it and ToMainScreen reads its number and isWon.
    /// </summary>
    public ILevel previousLevel { get; private set; }

    /// <summary>
    /// Raised by Update with rewards on a win and with null rewards on a loss. Start subscribes
    /// levelEndHandler.
    /// </summary>
    public event LevelDelegate OnLevelEnd;

    /// <summary>
    /// Start attaches OnNewWave, which sets the HUD wave text for each new wave.
    /// </summary>
    public NewWaveDelegate NewWave;

    /// <summary>
    /// Created in Start, so clearLeftOverAidBoxes must not run before Start.
    /// </summary>
    public List<IWeapon> leftOverAidBoxes { get; private set; }

    /// <summary>
    /// Last enemy id that gatherLevelInfo found missing from the available aircraft list. A
    /// non-empty value makes the popup start action show the new-enemy popups first.
    /// gatherLevelInfo never clears it; resetNewEnemy does.
    /// </summary>
    private string _newEnemy = string.Empty;

    /// <summary>
    /// -1 marks the value as not yet looked up.
    /// </summary>
    private int _firstLevelWithBoss = -1;

    /// <summary>
    /// Looked up once and cached: the number of the first level config, in list order, that has a
    /// non-empty bossPlane.
    /// </summary>
    public int firstBossLevel
    {
        get
        {
            if (_firstLevelWithBoss == -1)
            {
                _firstLevelWithBoss =
                    Config<LevelsConfig>.instance.levels.FirstOrDefault(config => !string.IsNullOrEmpty(config.bossPlane))
                        .number;
            }
            return _firstLevelWithBoss;
        }
    }

    public const int ENDLESS_LEVEL_LIMIT = 35;

    public bool isEndlessLevel
    {
        get
        {
            // False when no level is running.
            return currentLevel != null && currentLevel.getConfig().levelType == LevelType.Endless;
        }
    }

    public bool wasEndlessLevel
    {
        get
        {
            // Reads previousLevel, so it still answers after levelEndHandler has cleared
            // currentLevel.
            return previousLevel != null && previousLevel.getConfig().levelType == LevelType.Endless;
        }
    }

    /// <summary>
    /// ToMainScreen offers the upgrade hint only after a level numbered at least 4.
    /// </summary>
    public const int MIN_LEVEL_UPGRADE_HINT = 4;

    /// <summary>
    /// Set at level end while the upgrade hint has not been shown. ToMainScreen consumes it to
    /// decide on the hint and to record LAST_LEVEL_LOST.
    /// </summary>
    private bool wasLevelPlayed = false;

    private bool _isNewlevel = false;

    /// <summary>
    /// Read-once flag: a read returns the stored value and resets it, so a true is seen by exactly
    /// one reader.
    /// </summary>
    public bool isNewlevel
    {
        get
        {
            var result = _isNewlevel;
            _isNewlevel = false;
            return result;
        }
    }

    public void resetNewEnemy()
    {
        _newEnemy = string.Empty;
    }

    private string _currentLevelTitle;

    private Plot plot = null;

    private void Start()
    {
        NewWave += OnNewWave;
        OnLevelEnd += levelEndHandler;
        leftOverAidBoxes = new List<IWeapon>();
    }

    /// <summary>
    /// Only the level right after the furthest map level counts as new. With currentMapLevel 7,
    /// level 8 is new and level 7 is a replay.
    /// </summary>
    private bool wasNewLevel(int number)
    {
        return number == Game.data.currentMapLevel + 1;
    }

    public bool isCurrentLevelCompleted()
    {
        // Levels numbered up to currentMapLevel count as completed. Throws when no level is
        // running.
        return currentLevel.getConfig().number < Game.data.currentMapLevel + 1;
    }

    /// <summary>
    /// Judges the outcome by previousLevel's state, but takes the plot and the completed level from
    /// currentLevel. rewardLevelData is read only on the win path, since a loss passes null.
    /// </summary>
    private void levelEndHandler(ILevel lvl, List<IQuestObjective> questResults, RewardLevelData rewardLevelData)
    {
        if (PlayerPrefs.GetInt("IS_UPGRADE_HINT_SHOWN") == 0)
            wasLevelPlayed = true;

        // Once set, the flag stays true until the isNewlevel getter is read.
        if (!_isNewlevel)
            _isNewlevel = wasNewLevel(lvl.getConfig().number);

        var ga = "";
        var coins = 0;
        var upgradePoints = 0;
        if (previousLevel.state() == LevelState.Win)
        {
            ga = "level_end_win";
            coins = rewardLevelData.coins;
            upgradePoints = rewardLevelData.upgradePoints;
            // Keep the post-level story before currentLevel is cleared below, because the victory
            // popups read it later.
            plot = currentLevel.getConfig().postStory;
            completeLevel(currentLevel);
        }
        else
        {
            ga = "level_end_failed";
        }
        Game.Send(new GameRecord(GameRecordType.LevelEnd, ga, previousLevel.getConfig().number, coins, upgradePoints));
        // Nulling stops Update from ticking the level; Update logs an error if a win leaves it
        // non-null.
        currentLevel.clear();
        currentLevel = null;
    }

    /// <summary>
    /// When a level is already running, only the tutorial level is replaced and restarted.
    /// Otherwise it also sets the water background, full base HP, screen and the quests tutorial_1
    /// to tutorial_3. First throws if any of those quest names is missing from the config.
    /// </summary>
    public void InitTutorialLevel()
    {
        if (currentLevel != null)
        {
            currentLevel = LevelsFactory.instance.CreateTutorialLevel();
            currentLevel.restart();
        }
        else
        {
            currentLevel = LevelsFactory.instance.CreateTutorialLevel();
            previousLevel = currentLevel;
            Game.background = BackgroundProvider.GetBackGround("water_1");
            Game.playerBase.Refresh(Game.playerBase.maxHp.IntValue);
            refreshScreen();
            Game.QuestManager.ClearQuests();
            
            for (int i = 1; i <= 3; i++)
            {
                QuestConfig q = Config<QuestsConfig>.instance.quests.First(x => x.questName == "tutorial_" + i);
                Quest challengeQuest = Quest.init(q);
                Game.QuestManager.AddQuest(challengeQuest);
            }
            currentLevel.restart();
        }
    }

    /// <summary>
    /// Unlike InitTutorialLevel, always performs full setup, and only logs when a level is still
    /// running.
    /// </summary>
    public void InitFreezerTutorialLevel()
    {
        if (currentLevel != null)
            Debug.LogError(currentLevel.getConfig().name + " CurrentLevel is not null. Is it running okay?");
        
        currentLevel = LevelsFactory.instance.CreateFreezerTutorialLevel();
        previousLevel = currentLevel;
        Game.background = BackgroundProvider.GetBackGround("desert_1");
        Game.playerBase.Refresh(Game.playerBase.maxHp.IntValue);
        refreshScreen();
        Game.QuestManager.ClearQuests();
        for (int i = 1; i <= 3; i++)
        {
            QuestConfig q = Config<QuestsConfig>.instance.quests.First(x => x.questName == "freezer_tutorial_" + i);
            Quest challengeQuest = Quest.init(q);
            Game.QuestManager.AddQuest(challengeQuest);
        }
        currentLevel.restart();
    }

    public void ClearTutorialLevel()
    {
        // Exact type match, so a subclass of TutorialLevel is not cleared. Throws when
        // currentLevel is null.
        if (currentLevel.GetType() == typeof(TutorialLevel))
            currentLevel = null;
    }

    /// <summary>
    /// Clears the level, waits while the module display plays, then restarts it. With 3 modules and
    /// 4 cycles the delay is 3*0.5*4 + 2*0.5 = 7 seconds; with 1 module it is 2 seconds; with none
    /// it is 2.5 seconds.
    /// </summary>
    private IEnumerator showModules()
    {
        currentLevel.clear();
        int modulesCount = Game.ActiveEquipment.modulesHolder.getModules().Count;
        int cycles = 4;
        float waveDisplayDelay = modulesCount != 0 ? modulesCount * 0.5f * cycles + (modulesCount - 1) * 0.5f : 2.5f;
        yield return new WaitForSeconds(waveDisplayDelay);
        currentLevel.restart();
    }

    /// <summary>
    /// Handle to the pending showModules run, kept so that it can be stopped by a new run or by
    /// ToMainScreen.
    /// </summary>
    private Coroutine showModulesAndWave;

    private void invokeModulesAndWave()
    {
        // Stop any earlier run so that one delayed restart is pending at a time.
        if (showModulesAndWave != null)
        {
            StopCoroutine(showModulesAndWave);
            showModulesAndWave = null;
        }

        showModulesAndWave = StartCoroutine(showModules());
    }


    private void clearLeftOverAidBoxes()
    {
        // Null entries are skipped, and the list is emptied whether or not entries were null.
        foreach (var box in leftOverAidBoxes.Where(box => box != null))
        {
            box.Clean();
        }
        leftOverAidBoxes.Clear();
    }

    /// <summary>
    /// Hides the menu screens, refreshes modules and weapons, resets both score trackers, then
    /// rebuilds the HUD from the refreshed weapon lists and shows it.
    /// </summary>
    private void refreshScreen()
    {
        Game.ui.main.Hide(false);
        Game.ui.resources.Hide(false);
        Game.ui.map.Hide(false);
        Game.ui.armory.Hide(false);
        Game.ui.hud.landscapePanel.allowPause(true);
        Game.ActiveEquipment.modulesHolder.refreshModules();
        Game.ActiveEquipment.RefreshWeapons();
        Game.playerEndlessScores.reset();
        Game.playerScores.reset();
        Game.ui.hud.Refresh(Game.ActiveEquipment.regularWeapons, Game.ActiveEquipment.specialWeapons);
        Game.ui.hud.Show();
        Game.ui.hud.landscapePanel.resetHpBar();
        Game.ui.hud.landscapePanel.slideWeapons();
    }

    /// <summary>
    /// Rebuilds the level's quests, records newly seen enemies and builds the title and message
    /// shown in the pre-level popup. The popup type depends on the level type, and its start action
    /// leads to prepareForBattle.
    /// </summary>
    private void gatherLevelInfo(LevelConfig level)
    {
        List<string> enemyNames = new List<string>();
        
        updateLevelQuests(level);
        
        _currentLevelMessage = new StringBuilder();
        _currentLevelTitle = STRING.Get(StringIDs.level.ToString()) + " " + level.number;
        var wavesCount = 0;
        if (level.waves != null)
        {
            wavesCount = level.waves.Count;
            // Produces a header such as "Enemies: 12\nWaves: 3\n\n", followed by each distinct
            // enemy base id and ", ".
            _currentLevelMessage.Append(
                $"{STRING.Get(StringIDs.enemies.ToString())}: {level.totalEnemies}\n{STRING.Get(StringIDs.waves.ToString())}: {wavesCount}\n\n");
            foreach (var wave in level.waves)
            {
                foreach (var enemy in wave.enemies)
                {
                    // An enemy id may carry a suffix after '!'. Only the part before it is
                    // compared and stored; _newEnemy keeps the full id, and its config is later
                    // found by the same part before '!'.
                    if (!Game.data.endlessAircrafts.availableAircrafts.Contains(enemy.Split('!')[0]))
                    {
                        Game.data.endlessAircrafts.availableAircrafts.Add(enemy.Split('!')[0]);
                        _newEnemy = enemy;
                    }

                    // enemyNames deduplicates by base id for both the message and
                    // CompleteLevelData's sprites.
                    if (!enemyNames.Contains(enemy.Split('!')[0]))
                    {
                        enemyNames.Add(enemy.Split('!')[0]);
                        _currentLevelMessage.Append($"{enemy.Split('!')[0]}, ");
                    }
                }
            }
        }
        else
        {
            _currentLevelMessage.Append($"{STRING.Get(StringIDs.enemies.ToString())}: {level.totalEnemies}\n{STRING.Get(StringIDs.waves.ToString())}: {wavesCount}\n\n");
        }
      

        // Drops the trailing ", " after the last name. When no name was appended (waves null or
        // without enemies), the trailing "\n\n" of the header is dropped instead. The header is
        // always present, so the length is at least 2.
        _currentLevelMessage.Remove(_currentLevelMessage.Length - 2, 2);

        Action action = (() =>
        {
            // With fewer than 1 life outside endless mode, the refill popup is shown and the
            // battle does not start.
            if (1 > Game.data.lives && !isEndlessLevel)
            {
                Game.ui.refillLivesPopup.Show();
                return;
            }

            if (_newEnemy != string.Empty)
            {
                AircraftConfig enemyConfig = null;
                // When several configs share the base id, the last match wins.
                foreach (var aircraft in
                    Config<EnemiesConfig>.instance.aircrafts.Where(x => x.id.Split('!')[0] == _newEnemy.Split('!')[0]))
                {
                    enemyConfig = aircraft;
                }

                if (enemyConfig == null)
                {
                    Debug.LogError("New enemy config not found. Check config enemies' names");
                }

                // Both buttons of the preview popup open the detailed enemy popup, and closing
                // that popup starts the battle.
                System.Action showDetails = () => Game.ui.newEnemyPopup.Show(() => prepareForBattle(level), enemyConfig);
                Game.ui.newEntityPreviewPopup.Show(showDetails, showDetails
    ,headerText: STRING.Get(StringIDs.new_enemy.ToString()), nameText: LocalizationData.AircraftsDictionary[enemyConfig.simpleName],
    okText: STRING.Get(StringIDs.details.ToString()),  
    sprite: SpriteHolder.GetSprite(enemyConfig.simpleName));
            }
            else
            {
                prepareForBattle(level);
            }
        });
        // LevelType.None shows no popup, so the start action never runs. The Survival popup gets
        // no message, and Endless uses a popup overload without title or level data.
        switch (level.levelType)
        {
            case LevelType.None:
                break;
            case LevelType.BasicLevel:
            case LevelType.FruitNinja:
                Game.ui.popupLevelInfo.Show(_currentLevelTitle, _currentLevelMessage.ToString(), action, ToMainScreen, STRING.Get(StringIDs.start_level.ToString()), new CompleteLevelData(level, enemyNames));
                break;
            case LevelType.Survival:
                Game.ui.popupTimedLevelInfo.Show(_currentLevelTitle, null, action, ToMainScreen, STRING.Get(StringIDs.start_level.ToString()), new CompleteLevelData(level, enemyNames));
                break;
            case LevelType.Endless:
                Game.ui.popupEndlessLevelInfo.Show(action,ToMainScreen,false);
                break;
            default:
                // The message reports currentLevel's type, which InitLevel has already set to the
                // level built from this config.
                Debug.LogError("New level popup is not set level type: " + currentLevel.getConfig().levelType);
                break;
        }
    }

    private void prepareForBattle(LevelConfig levelConfig)
    {
        // A background is chosen only when none is active. The int overload of Random.Range
        // excludes its maximum, so any index from 0 to Count-1 can be picked.
        if (!Game.backgroundGO.activeSelf)
            Game.background = BackgroundProvider.GetBackGround(
                currentLevel.getConfig()
                    .backgrounds[Random.Range(0, currentLevel.getConfig().backgrounds.Count)]);

        var baseHp = Game.playerBase.maxHp.IntValue;
        // The first LowHP quest replaces the base's starting HP with its intQParam; any further
        // LowHP quests are ignored.
        foreach (var quest in Game.QuestManager.activeQuests.Where(
            questObjective => questObjective.questType == QuestType.LowHP))
        {
            baseHp = quest.intQParam;
            break;
        }

        Game.playerBase.Refresh(baseHp);
        refreshScreen();
        Game.ActiveEquipment.restockWeapons(levelConfig.restockAmmo);
        // The level itself restarts only after the module display delay in showModules.
        invokeModulesAndWave();
        Game.sound.PlayCombatMusic();
    }

    private void OnNewWave(LevelWave wave, int index, int reward)
    {
        if (currentLevel.getConfig().levelType == LevelType.BasicLevel)
        {
            // The "last wave" text needs more than one wave. With 3 waves, index 2 shows it; with
            // a single wave, index 0 shows "1".
            if ((index == currentLevel.getConfig().waves.Count - 1) && currentLevel.getConfig().waves.Count > 1)
            {
                Game.ui.hud.SetWaveText(StringIDs.last_wave.ToString());
            }
            else
            {
                Game.ui.hud.SetWaveText(index + 1);
            }
        }

        if (currentLevel.getConfig().levelType == LevelType.Endless)
        {
            // Endless levels show the 1-based wave number together with the wave's reward.
            // FruitNinja levels get no wave text.
            Game.ui.hud.SetEndlessWaveText(wave, index + 1, reward);
        }

        if (currentLevel.getConfig().levelType == LevelType.Survival)
        {
            Game.ui.hud.SetWaveText(StringIDs.start_level.ToString());
        }
    }

    /// <summary>
    /// Builds a BasicLevel with an empty wave list instead of using a level config. The no-level
    /// branch does its own HUD setup instead of calling refreshScreen, so menus are not hidden,
    /// modules are not refreshed and endless scores are not reset.
    /// </summary>
    public void InitBossLevel()
    {
        if (currentLevel != null)
        {
            currentLevel = LevelsFactory.instance.CreateLevel(new LevelConfig
            {
                levelType = LevelType.BasicLevel,
                waves = new List<LevelWave>()
            });
            currentLevel.restart();
        }
        else
        {
            currentLevel = LevelsFactory.instance.CreateLevel(new LevelConfig
            {
                levelType = LevelType.BasicLevel,
                waves = new List<LevelWave>()
            });
            previousLevel = currentLevel;
            Game.background = BackgroundProvider.GetBackGround("water_1");
            Game.playerBase.Refresh(Game.playerBase.maxHp.Value);
            Game.ActiveEquipment.RefreshWeapons();
            Game.playerScores.reset();
            Game.ui.hud.Refresh(Game.ActiveEquipment.regularWeapons, Game.ActiveEquipment.specialWeapons);
            Game.ui.hud.Show();
            Game.ui.hud.landscapePanel.resetHpBar();
            Game.ui.hud.landscapePanel.slideWeapons();
            currentLevel.restart();
        }
    }

    /// <summary>
    /// Neither branch starts play; that happens through the popup that gatherLevelInfo shows.
    /// Existing AidBoxProjectile objects are destroyed only when no level was running before.
    /// </summary>
    public void InitLevel(LevelConfig level)
    {
        if (currentLevel != null)
        {
            currentLevel = LevelsFactory.instance.CreateLevel(level);
            previousLevel = currentLevel;
            gatherLevelInfo(level);
        }
        else
        {
            currentLevel = LevelsFactory.instance.CreateLevel(level);
            previousLevel = currentLevel;
            gatherLevelInfo(level);
            var aidBoxes = FindObjectsOfType<AidBoxProjectile>();
            for (int i = aidBoxes.Length - 1; i >= 0; i--)
            {
                Destroy(aidBoxes[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Active quests are always cleared, even when the level has no task list. First throws if a
    /// task name is missing from the quest config.
    /// </summary>
    private void updateLevelQuests(LevelConfig level)
    {
        Game.QuestManager.ClearQuests();
        if (level.taskList == null)
        {
            return;
        }
        
        foreach (var taskName in level.taskList)
        {
            QuestConfig q = Config<QuestsConfig>.instance.quests.First(x => x.questName == taskName);
            Quest challengeQuest = Quest.init(q);
            switch (challengeQuest.questType)
            {
                case QuestType.KillThemAll:
                    // Kill-all quests target the level's total enemy count.
                    challengeQuest.ChangeObjective(level.totalEnemies);
                    break;
                case QuestType.TargetExclusiveHunt:
                    // Counts exact matches of the full id, suffix included. Waves [a, b, a] and
                    // [a] with parameter "a" give 3. The level must have waves.
                    int objective = level.waves.Sum(levelWave => levelWave.enemies.Count(x => x == challengeQuest.stringQParam));
                    challengeQuest.ChangeObjective(objective);
                    break;
            }
            Game.QuestManager.AddQuest(challengeQuest);
        }
    }

    /// <summary>
    /// Resets the win flag and clears leftover aid boxes, then schedules the delayed restart.
    /// showModules clears the level before restarting it.
    /// </summary>
    public void Restart()
    {
        currentLevel.isWon = false;
        
        clearLeftOverAidBoxes();
        
        invokeModulesAndWave();
    }

    /// <summary>
    /// Brings back previousLevel and rebuilds its quests, but reuses _currentLevelTitle and
    /// _currentLevelMessage from the last gatherLevelInfo call, so that call must have happened.
    /// Enemy names are collected only for non-endless levels.
    /// </summary>
    public void RestartFromPause(Action backAction)
    {
        currentLevel = previousLevel;

        List<string> enemyNames = new List<string>();
        if (currentLevel.getConfig().levelType != LevelType.Endless)
        {
            foreach (var wave in currentLevel.getConfig().waves)
            {
                foreach (var enemy in wave.enemies)
                {
                    if (!enemyNames.Contains(enemy.Split('!')[0]))
                    {
                        enemyNames.Add(enemy.Split('!')[0]);
                    }
                }
            }
        }
        updateLevelQuests(currentLevel.getConfig());

        Action action = (() =>
        {
            Game.SetPause(false);
            prepareForBattle(currentLevel.getConfig());
            // prepareForBattle has just started showModules; Restart calls invokeModulesAndWave
            // again, which stops that run, so one delayed restart remains.
            Restart();
        });
        switch (currentLevel.getConfig().levelType)
        {
            case LevelType.None:
                break;
            case LevelType.BasicLevel:
            case LevelType.FruitNinja:
                Game.ui.popupLevelInfo.Show(_currentLevelTitle, _currentLevelMessage.ToString(), action, backAction, STRING.Get(StringIDs.start_level.ToString()), new CompleteLevelData(currentLevel.getConfig(), enemyNames));
                break;
            case LevelType.Survival:
                Game.ui.popupTimedLevelInfo.Show(_currentLevelTitle, null, action, backAction, STRING.Get(StringIDs.start_level.ToString()), new CompleteLevelData(currentLevel.getConfig(), enemyNames));
                break;
            case LevelType.Endless:
                Game.ui.popupEndlessLevelInfo.Show(_currentLevelTitle, null, action, backAction, STRING.Get(StringIDs.start_level.ToString()), new CompleteLevelData(currentLevel.getConfig(), enemyNames));
                break;
            default:
                Debug.LogError("Restart is not set level type: " + currentLevel.getConfig().levelType);
                break;
        }
    }

    /// <summary>
    /// Stops alarms and the pending restart coroutine, so a restart cannot fire after leaving. The
    /// level is cleared but keeps its reference; silentQuit nulls it first.
    /// </summary>
    public void ToMainScreen()
    {
        Game.sound.StopAmmoAlarm();
        Game.sound.StopHpAlarm();
        clearLeftOverAidBoxes();

        if (showModulesAndWave != null)
        {
            StopCoroutine(showModulesAndWave);
            showModulesAndWave = null;
        }

        Game.playerBase.Hide();
        Game.ui.hud.Hide();
        
        if (currentLevel != null)
        {
            currentLevel.clear();
        }
        Game.ui.main.Show();

        // The upgrade hint needs a played level, a first upgrade already achieved, the hint not
        // yet shown, a previous level numbered at least 4, and no visible rank popup.
        if (wasLevelPlayed && PlayerPrefs.GetInt("HAS_ACHIEVED_FIRST_UPGRADE") == 1 && PlayerPrefs.GetInt("IS_UPGRADE_HINT_SHOWN") == 0 && previousLevel != null && previousLevel.getConfig().number >= MIN_LEVEL_UPGRADE_HINT && !Game.ui.newRankPopup.isVisible)
        {
            // && binds tighter than ||. The hint shows either with at least twice the first
            // regular weapon's first upgrade price in points (price 50 needs 100) while that
            // weapon has fewer than 8 upgrades, or when this level and the one before it were both
            // lost. LAST_LEVEL_LOST still holds the earlier value here, because it is written
            // below.
            if (Game.playerUpgradePoints.Amount >= Config<WeaponsConfig>.instance.regular[0].upgradePrices[0] * 2 && Game.ActiveEquipment.regularWeapons[0].getUpgradeController().upgrades.Count < 8 || (!previousLevel.isWon && PlayerPrefs.GetInt("LAST_LEVEL_LOST") == 1))
            {
                PlayerPrefs.SetInt("IS_UPGRADE_HINT_SHOWN", 1);
                wasLevelPlayed = false;
                Game.ui.uiTutorial.showUpgradeHint();
                Game.ui.plot.show(null, new Plot(0, null, STRING.Get(StringIDs.upgrade_plot_hint.ToString())));
            }
        }
        // Records the outcome for the next visit, unless the hint branch already consumed
        // wasLevelPlayed.
        if (wasLevelPlayed)
        {
            PlayerPrefs.SetInt("LAST_LEVEL_LOST", previousLevel.isWon ? 0 : 1);
            wasLevelPlayed = false;   
        }
        
        Game.ui.map.RefreshButtonPosition();
        Game.background = null;
    }

    void showReviewPopup()
    {
        Game.ui.review.Show();
    }


    public void Update()
    {
        // No ticking without a started level or while paused.
        if (currentLevel == null || !currentLevel.isLevelStarted || Game.pause)
            return;

        currentLevel.Update(Time.deltaTime);

        if (currentLevel.state() == LevelState.Win)
        {
            currentLevel.isWon = true;
            // getRewards grants coins, upgrade points and ammo here, before any popup. Handlers
            // are expected to set currentLevel to null.
            OnLevelEnd?.Invoke(currentLevel, Game.QuestManager.activeQuests, getRewards(currentLevel.getConfig()));
            if (currentLevel != null)
                Debug.LogError(currentLevel.getConfig().name + " wasn't assigned value of null");
        }
        else
        {
            if (Game.playerBase.isDead || currentLevel.state() == LevelState.Lost)
            {
                // A dead base counts as a loss even when the level state is not Lost. Rewards are
                // null on a loss.
                OnLevelEnd?.Invoke(currentLevel, Game.QuestManager.activeQuests, null);
            }
        }
    }

    public void silentQuit()
    {
        // Nulling before ToMainScreen makes it skip its own clear call.
        currentLevel.clear();
        currentLevel = null;
        ToMainScreen();
    }

    /// <summary>
    /// Reports the completion to quests, fades music, stores high scores, unlocks armory for the
    /// level number and starts the victory sequence with the current new-level flag.
    /// </summary>
    private void completeLevel(ILevel level)
    {
        Game.QuestManager.UpdateQuests(new QuestConfig{questType = QuestType.CompleteLevel});
        Game.sound.isFadingMusic = true;
        Game.playerScores.updateHighScores();
        LevelConfig currentConfig = level.getConfig();
        int unlockId = AvailableArmoryManager.makeAvailable(currentConfig.number);
        StartCoroutine(ShowVictoryPopup(currentConfig, unlockId, _isNewlevel));
        Game.analyticsHelper.SendEvent(new AnalyticsEvent("complete_level",  currentConfig.number));
    }

    /// <summary>
    /// After 1 second, hides the HUD and alarms, records scores for levels numbered above 0 and
    /// clears IS_FIRST_LAUNCH otherwise. It then picks one of three popup chains and saves progress
    /// one frame later.
    /// </summary>
    private IEnumerator ShowVictoryPopup(LevelConfig config, int unlockIndex, bool isNewArmory)
    {
        yield return new WaitForSeconds(1f);
        Game.ui.hud.Hide();
        Game.sound.StopHpAlarm();
        Game.sound.StopAmmoAlarm();
        if (config.number > 0)
        {
            Game.data.totalScore += Game.playerScores.levelScores;
            checkScoresPerLevelRecord(config);
        }
        else
        {
            PlayerPrefs.SetInt("IS_FIRST_LAUNCH", 0);
        }

        // The branch reads the field at this point, after the wait, while the lambda below uses
        // isNewArmory, captured when the coroutine started.
        if (_isNewlevel)
        {
            if (unlockIndex != -1)
            {                
                // The unlock index is a bit position: index 3 selects the UnlockList value 1 << 3
                // = 8.
                string newArmory = UnlockManager.unlockNames[((UnlockList) (1 << unlockIndex))];
                // Indexes below 6 are announced as weapons, all others as modules.
                string headerItem = unlockIndex < 6
                    ? STRING.Get(StringIDs.new_weapon_available.ToString())
                    : STRING.Get(StringIDs.new_module_available.ToString());
                Game.ui.armory.Refresh();
                Action showNewArmoryPopup = () =>
                {
                    string spriteName = newArmory;
                    // Three armory ids use differently named sprites; every other id is used as
                    // its own sprite name.
                    switch (newArmory)
                    {
                        case "player_emp":
                            spriteName = "emp_avatar";
                            break;
                        case "player_freezer_rocket":
                            spriteName = "player_freezer_rocket_avatar";
                            break;
                        case "player_tower":
                            spriteName = "Tower HP";
                            break;
                    }

                    // The preview shows only for new armory with index 0 to 3, 6 to 10 or 13 and
                    // above; indexes 4, 5, 11 and 12 go straight to the main screen.
                    if (unlockIndex != -1 && isNewArmory && (unlockIndex < 4 || unlockIndex > 5) && unlockIndex != 12 && unlockIndex != 11)
                    {
                        Game.ui.newEntityPreviewPopup.Show(ToMainScreen, null, headerItem, newArmory, STRING.Get(StringIDs.ok.ToString()), SpriteHolder.GetSprite(spriteName), true);
                    }
                    else
                    {
                        ToMainScreen();
                    }
            };

                // Plays the level's story first when it has lines, then the armory popup.
                Action showUnlockStuff = delegate
                {
                    if (plot != null && !string.IsNullOrEmpty(plot.storyLines))
                    {
                        Game.ui.plot.show(showNewArmoryPopup, plot);
                    }
                    else
                    {
                        showNewArmoryPopup();
                    }
                };
                Game.ui.victoryPopup.Show(STRING.Get(StringIDs.victory.ToString()) + "!", Game.playerScores.levelScores,
                    config, showUnlockStuff);

            }
            else
            {
                Action showStoryPlot = delegate
                {
                    if (plot != null && !string.IsNullOrEmpty(plot.storyLines))
                    {
                        Game.ui.plot.show(ToMainScreen, plot, true);
                    }
                    else
                    {
                        ToMainScreen();
                    }
                };
                Game.ui.victoryPopup.Show(STRING.Get(StringIDs.victory.ToString()) + "!", Game.playerScores.levelScores,
                    config, showStoryPlot);
            }
        }
        else
        {
            Action action = () =>
            {
                // On a replay, a story shows only when nothing was unlocked, and a disposable
                // story also needs _isNewlevel, which is read when the popup closes.
                if (plot != null && !string.IsNullOrEmpty(plot.storyLines) && (unlockIndex == -1 && (!plot.isDisposable || (plot.isDisposable && _isNewlevel))))
                    Game.ui.plot.show(ToMainScreen, plot,true);
                else
                    ToMainScreen();
            };
            Game.ui.victoryPopup.Show(STRING.Get(StringIDs.victory.ToString()) + "!", Game.playerScores.levelScores,
                config, action);
        }
        // Waits one frame before saving progress.
        yield return null;
        Game.SaveProgress();
    }

    /// <summary>
    /// Treats the record list as holding one entry per level in order. A count below the level
    /// number appends (count 4, level 5 adds an entry); otherwise the matching entry is raised to
    /// the higher score. Data is saved in both cases.
    /// </summary>
    private void checkScoresPerLevelRecord(LevelConfig config)
    {
        if (Game.data.scoresPerLevel.Count < config.number)
        {
            Game.data.scoresPerLevel.Add(new ScoresPerLevel
            {
                levelNumber = config.number,
                scores = Game.playerScores.levelScores
            });
        }
        else
        {
            var maxScores =
                Game.data.scoresPerLevel.FirstOrDefault(x => x.levelNumber == config.number);
            if (maxScores != null && maxScores.scores < Game.playerScores.levelScores)
            {
                maxScores.scores = Game.playerScores.levelScores;
            }
        }

        Game.data.Save();
    }

    /// <summary>
    /// Built by gatherLevelInfo and reused by RestartFromPause.
    /// </summary>
    private StringBuilder _currentLevelMessage;

    /// <summary>
    /// Grants coins, upgrade points and a Rocket0 ammo top-up at once and returns the amounts for
    /// the level-end handlers. Replayed levels scale coins and points by the repeated-level
    /// multiplier.
    /// </summary>
    private RewardLevelData getRewards(LevelConfig config)
    {
        float multiplier = wasNewLevel(config.number) ? 1f : Config<BonusConfigs>.instance.repeatedLevelRewardsMultiplier;

        int levelRewardByRank = 0;
        if (Game.data.earnedRanks > 0)
        {
            // Uses earnedRanks directly as the index, clamped to the last rank: with 5 ranks and 7
            // earned, index 4.
            int index = Game.data.earnedRanks < Config<RanksConfig>.instance.ranks.Count
                ? Game.data.earnedRanks.GetDecrypted()
                : Config<RanksConfig>.instance.ranks.Count - 1;
            levelRewardByRank = Config<RanksConfig>.instance.ranks[index].coinsGain;
        }

        // Random coins gain
        int coinsGainRaw = randomizeReward(config.coins, PlayerResourceType.COINS);
        // Raw coins 101, no rank bonus and multiplier 0.5 give ceil(50.5) = 51.
        int coinsRewardCalculated = Mathf.CeilToInt((coinsGainRaw + levelRewardByRank) * multiplier);
        Game.playerCoins.add(coinsRewardCalculated);
        // The reported coins also include levelCoinsRewards, which are not added to the player's
        // coins here.
        int coinsReward = coinsRewardCalculated + Game.playerScores.levelCoinsRewards;

        // Random upgrade points gain
        int upgradePointsRaw = config.number >= 10 ? randomizeReward(config.upgradePoints, PlayerResourceType.UPGRADEPOINTS) : config.upgradePoints;
        int upgradePointsReward = Mathf.CeilToInt(upgradePointsRaw * multiplier);
        
        Game.playerUpgradePoints.add(upgradePointsReward);

        // Selects an entry of the levels list by position: 1 when there are no stars yet,
        // otherwise the star count, plus one for a new level. 6 star entries on a new level give
        // 7.
        int levelIndex = Game.data.starsPerLevel.Count > 0
            ? wasNewLevel(config.number) ? Game.data.starsPerLevel.Count + 1 : Game.data.starsPerLevel.Count
            : 1;

        int rocket0Count = Config<LevelsConfig>.instance.levels[levelIndex].restockAmmo[0].ammoCount;

        int rocket0Current = Game.data.weaponsAmmo.getAmmoByType(WeaponType.Rocket0);

        Dictionary<WeaponType, int> ammoRewardDict = new Dictionary<WeaponType, int>();
        // Tops Rocket0 ammo up to the first restock amount: target 5 and current 2 add and report
        // 3, while a current of 5 or more adds nothing.
        if (rocket0Count - rocket0Current > 0)
        {
            Game.data.weaponsAmmo.AddAmmo(WeaponType.Rocket0, rocket0Count - rocket0Current);
            ammoRewardDict.Add(WeaponType.Rocket0, rocket0Count - rocket0Current);
        }

        return new RewardLevelData(coinsReward, upgradePointsReward, ammoRewardDict);
    }

    /// <summary>
    /// Picks + or - with equal chance, then shifts the base by a random fraction. Coins: base 100,
    /// fraction 0.15 and sign - give 100 - ceil(15) = 85. Upgrade points draw from the max
    /// deviation and round down when positive, and from the min deviation and round up when
    /// negative: base 10 and fraction 0.25 give 12 or 7.
    /// </summary>
    private int randomizeReward(int baseReward, PlayerResourceType resourceType)
    {
        int[] coefs = { -1, 1 };
        int sign = coefs[Random.Range(0, coefs.Length)];
        int reward = baseReward;
        switch (resourceType)
        {
            case PlayerResourceType.COINS:
                float coinsRandomValue = Random.Range(0f, Config<BonusConfigs>.instance.levelRewardCoinsDeviation);
                reward += sign * Mathf.CeilToInt(reward * coinsRandomValue);
                return reward;
            case PlayerResourceType.UPGRADEPOINTS:
                float upgradePointsRandomValue = Random.Range
                (0f, sign > 0 
                    ? Config<BonusConfigs>.instance.levelRewardUpgradePointsDeviationMax 
                    : Config<BonusConfigs>.instance.levelRewardUpgradePointsDeviationMin);
                reward  += sign > 0 ? sign * Mathf.FloorToInt(reward * upgradePointsRandomValue) : sign * Mathf.CeilToInt(reward * upgradePointsRandomValue);
                return reward;
            default:
                return baseReward;
        }
    }
}

/// <summary>
/// Level figures for the pre-level popups: the config's coins, upgrade points and duration, a
/// sprite per enemy name, and the quest manager's active quest list taken at construction.
/// </summary>
public class CompleteLevelData
{
    public readonly List<IQuestObjective> questResults;

    public readonly int coins;
    public readonly int upgradePoints;
    public readonly int duration;

    public readonly List<Sprite> sprites = new List<Sprite>();

    public CompleteLevelData(LevelConfig levelConfigParam, IEnumerable<string> enemySprites = null)
    {
        coins = levelConfigParam.coins;
        upgradePoints = levelConfigParam.upgradePoints;
        duration = levelConfigParam.duration;

        if (enemySprites != null)
        {
            foreach (var enemy in enemySprites)
            {
                sprites.Add(SpriteHolder.GetSprite(enemy));
            }
        }

        questResults = Game.QuestManager.activeQuests;
    }
}

/// <summary>
/// Amounts granted by getRewards, passed through OnLevelEnd; Update passes null in their place on a
/// loss.
/// </summary>
public class RewardLevelData
{
    public readonly int coins;
    public readonly int upgradePoints;
    public readonly Dictionary<WeaponType, int> ammoRewards;

    public RewardLevelData(int coinsParam, int upgradePointsParam, Dictionary<WeaponType, int> ammoRewardsParam)
    {
        coins = coinsParam;
        upgradePoints = upgradePointsParam;
        ammoRewards = ammoRewardsParam;
    }
}
