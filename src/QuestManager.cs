/*
 * Keeps the list of active objectives and forwards each quest event only to those whose questType
 * matches the event's type. Init must run first, since it creates the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class QuestManager : MonoBehaviour
{
    [ExposeMethodInEditor]
    public void Init()
    {
        activeQuests = new List<IQuestObjective>();
    }

    public List<IQuestObjective> activeQuests;

    [ExposeMethodInEditor]
    public void UpdateQuests(QuestConfig questConfig)
    {
        foreach (var quest in activeQuests.Where(x => x.questType == questConfig.questType))
        {
            quest.updateProgress(questConfig);
        }
    }

    [ExposeMethodInEditor]
    public void ClearQuests()
    {
        activeQuests.Clear();
    }

    [ExposeMethodInEditor]
    public void RefreshQuests()
    {
        foreach (var quest in activeQuests)
        {
            quest.Refresh();
        }
    }

    [ExposeMethodInEditor]
    public void AddQuest(Quest quest)
    {
        // Only initialized quests are added; duplicates are not checked.
        if (quest.isInited)
        {
            activeQuests.Add(quest);
        }
    }
}
