/*
 * Fails when any other active quest has the same GroupId. The quest named by QuestId is skipped,
 * so it does not block itself once active, and quests without data are ignored.
 */
namespace Belsavel.Quests
{
    public class MutuallyExclusiveQuestGroupMatcher : IRequirementMatcher
    {
        public int GroupId { get; set; }

        public int QuestId { get; set; }

        public bool Matches()
        {
            foreach (IQuest quest in QuestManager.Instance.ActiveQuests)
            {
                if (quest.Id != QuestId && quest.GetData() != null && quest.GetData().mutuallyExclusiveGroupId == GroupId)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
