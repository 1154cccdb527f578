/*
 * Builds a per-task hash from the quest id and task index; for example, quest 12, task 3 hashes
 * the string "12:3".
 */
namespace Belsavel.Quests
{
    public static class IQuestTaskExtensions
    {
        public static int GetTaskHashCode(this IQuestTask questTask)
        {
            int questId = questTask.QuestId;

            string hashString = questId.ToString() + ":" + questTask.TaskIndex.ToString();
            return hashString.GetHashCode();
        }
    }
}
