/*
 * Holds one quest objective built from a QuestConfig and updates its completed state as game
 * events arrive through updateProgress. Refresh copies the type, target, string parameter, name
 * and localized description from the config, and sets a starting state for each type. Avoidance
 * objectives start completed and are cleared by a violating event, while counting ones start
 * incomplete and complete once the count reaches the target. The ChangeObjective overloads write
 * into the stored config and then call Refresh, which also resets progress.
 */
using System;

public class Quest : IQuestObjective
{
    /// <summary>
    /// Backing flag; the public getter also reports true while playerBase.instaWin is set.
    /// </summary>
    private bool _isCompleted;
    /// <summary>
    /// Set when TargetExclusiveHunt sees a non-matching target; only Refresh clears it.
    /// </summary>
    private bool _isFailed;
    private int targetNumericValue = 0;
    private int currentNumericValue = 0;


    private string exceptWeapon = String.Empty;

    private QuestConfig _currentConfig;

    public Quest(QuestConfig questConfig)
    {
        _currentConfig = questConfig;
        Refresh();
    }

    public QuestType questType { get; private set; }

    #region IQuestObjective

    public bool isCompleted
    {
        get { return _isCompleted || Game.playerBase.instaWin; }
        private set { _isCompleted = value; }
    }

    public bool isInited { get; private set; }
    public string name { get; private set; }

    public int intQParam => targetNumericValue;

    public string stringQParam => _currentConfig.stringQParam;

    public string description { get; private set; }
    /// <summary>
    /// With a target of zero, the float division gives infinity, or NaN when progress is also zero.
    /// </summary>
    public float progress => currentNumericValue / (float) targetNumericValue;

    public void updateProgress(QuestConfig receiveUpdate)
    {
        switch (questType)
        {
            case QuestType.None:
                isCompleted = true;
                break;
            case QuestType.KillThemAll:
                // Adds the reported amount; with a target of 10, updates of 4 and then 6 complete
                // the quest on the second one.
                currentNumericValue += receiveUpdate.numericQParam;
                isCompleted = targetNumericValue <= currentNumericValue;
                break;

            case QuestType.MinHealth:
                // Compares only the latest reported value, so the result can turn false and then
                // true again.
                isCompleted = targetNumericValue <= receiveUpdate.numericQParam;
                break;
            case QuestType.MakeComboKills:
                currentNumericValue += receiveUpdate.numericQParam;
                isCompleted = targetNumericValue <= currentNumericValue;
                break;
            case QuestType.MakeHitsInARow:
                // Once the streak target is reached, later lower streak values cannot undo
                // completion.
                if (!isCompleted)
                {
                    currentNumericValue = receiveUpdate.numericQParam;
                    isCompleted = targetNumericValue <= currentNumericValue;
                }

                break;
            case QuestType.DontUseConcreteWeapon:
                // Using that one weapon fails the quest; other weapon names leave the state
                // unchanged.
                if (exceptWeapon == receiveUpdate.stringQParam)
                {
                    isCompleted = false;
                }

                break;
            case QuestType.SurviveUntilEnd:
            case QuestType.LowHP:
                break;
            case QuestType.TargetHunt:
                if (_isFailed)
                {
                    isCompleted = false;
                }
                else
                {
                    if (receiveUpdate.stringQParam == _currentConfig.stringQParam)
                    {
                        // Each matching target counts one regardless of the reported amount; a
                        // target of 3 completes on the third match.
                        isCompleted = (++currentNumericValue) >= targetNumericValue;
                    }

                    break;
                }

                break;
            case QuestType.TargetExclusiveHunt:
                if (_isFailed)
                {
                    isCompleted = false;
                }
                else
                {
                    if (receiveUpdate.stringQParam == _currentConfig.stringQParam)
                    {
                        isCompleted = (++currentNumericValue) >= targetNumericValue;
                    }
                    else
                    {
                        // Any other target fails the quest until Refresh.
                        _isFailed = true;
                        isCompleted = false;
                    }

                    break;
                }

                break;
            case QuestType.TargetAvoid:
                if (receiveUpdate.stringQParam == _currentConfig.stringQParam)
                {
                    isCompleted = false;

                    break;
                }

                break;
            case QuestType.CompleteLevel:
                isCompleted = true;
                break;
            case QuestType.DontMissAnyShot:
                // Any reported miss fails the quest.
                isCompleted = false;
                break;
            case QuestType.DestroyOnlySingleType:
                // A different type clears completion, and a matching one never restores it.
                if (isCompleted && receiveUpdate.stringQParam != _currentConfig.stringQParam)
                {
                    isCompleted = false;
                    break;
                }
                
                break;
            default:
                // Quest types not listed here throw.
                throw new ArgumentOutOfRangeException();
        }
    }

    #endregion

    public static Quest init(QuestConfig questConfig)
    {
        return new Quest(questConfig);
    }

    public Quest ChangeObjective(int numericParam)
    {
        targetNumericValue = numericParam;
        // Also writes into the stored config, so later Refresh calls keep the new target.
        _currentConfig.numericQParam = numericParam;
        Refresh();
        return this;
    }

    public Quest ChangeObjective(string exceptWeaponNameParam)
    {
        // Also updates the config, so Refresh reloads the same weapon name.
        _currentConfig.stringQParam = exceptWeaponNameParam;
        exceptWeapon = exceptWeaponNameParam;
        Refresh();
        return this;
    }

    /// <summary>
    /// Resets progress and the failed state and rebuilds all state from the config.
    /// </summary>
    public void Refresh()
    {
        currentNumericValue = 0;
        _isFailed = false;
        questType = _currentConfig.questType;
        targetNumericValue = _currentConfig.numericQParam;
        exceptWeapon = _currentConfig.stringQParam;

        name = _currentConfig.questName;
        description = STRING.Get(_currentConfig.questDescription);
        // Types whose description takes parameters are formatted here; types without a case start
        // incomplete.
        switch (questType)
        {
            case QuestType.MinHealth:
                targetNumericValue = _currentConfig.numericQParam;
                isCompleted = true;
                description = string.Format(STRING.Get(_currentConfig.questDescription), targetNumericValue);
                break;
            case QuestType.MakeHitsInARow:
                targetNumericValue = _currentConfig.numericQParam;
                isCompleted = false;
                description = string.Format(STRING.Get(_currentConfig.questDescription), intQParam);
                break;
            case QuestType.LowHP:
                isCompleted = true;
                description = string.Format(STRING.Get(_currentConfig.questDescription), intQParam);
                break;
            case QuestType.DestroyOnlySingleType:
                isCompleted = true;
                description = string.Format(STRING.Get(_currentConfig.questDescription), stringQParam);
                break;
            case QuestType.TargetHunt:
                isCompleted = false;
                
                description = string.Format(STRING.Get(_currentConfig.questDescription), targetNumericValue, stringQParam);
                break;
            case QuestType.TargetExclusiveHunt:
                isCompleted = false;

                description = string.Format(STRING.Get(_currentConfig.questDescription), stringQParam);
                break;
            case QuestType.DontUseConcreteWeapon:
            case QuestType.SurviveUntilEnd:
            case QuestType.TargetAvoid:
            case QuestType.DontMissAnyShot:
                isCompleted = true;
                break;
            default:
                isCompleted = false;
                break;
        }

        // QuestManager.AddQuest accepts only quests with this set.
        isInited = true;
    }
}
