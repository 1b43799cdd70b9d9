/*
 * Holds the quest definitions loaded from the "QuestsConfig" resource. Each QuestConfig pairs a
 * quest type with text and one numeric and one string parameter.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class QuestsConfig : Config<QuestsConfig> {
    /// <summary>
    /// The empty initial list means quests is not null when the asset is missing.
    /// </summary>
    public List<QuestConfig> quests = new List<QuestConfig>();

    public static void Init() {
        load("QuestsConfig");
    }
}

[Serializable]
public class QuestConfig {
    public QuestType questType;
    public string questName;
    public string questTitle;
    public string questDescription;
    public int numericQParam;
    public string stringQParam;
}
