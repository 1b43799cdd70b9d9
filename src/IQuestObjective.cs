/// <summary>
/// Quest objective with a type, parameters, progress and completion, advanced by QuestConfig
/// updates.
/// </summary>
public interface IQuestObjective
{
    QuestType questType { get; }
    string name { get; }
    int intQParam { get; }
    string stringQParam { get; }
    string description { get; }
    float progress { get; }
    bool isCompleted { get; }
    void updateProgress(QuestConfig receiveUpdate);
    void Refresh();
}
