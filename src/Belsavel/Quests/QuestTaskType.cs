/*
 * Kinds of quest task; the not-implemented kind is zero, the default of an unset value.
 */
namespace Belsavel.Quests
{
    public enum QuestTaskType
    {
        QuestTaskNotImplemented = 0,
        QuestTaskInstallBinary,
        QuestTaskEvent
    }
}
