/*
 * Passes while the player's level is at most the stored maximum, inclusive. It also passes
 * whatever the level once the quest with QuestId has started, so levelling past the limit does not
 * fail a started quest.
 */
using Belsavel.Core;
using Belsavel.Core.GameContext;

namespace Belsavel.Quests
{
    public class MaxLevelMatcher : IRequirementMatcher
    {
        private int _maxLevel;

        public int QuestId { get; set; }

        public void SetValueToCompare(int maxLevel)
        {
            _maxLevel = maxLevel;
        }

        public bool Matches()
        {
            if (QuestProgressDictionary.Instance.IsQuestStarted(QuestId))
            {
                return true;
            }

            return UserInfo.Instance.Level <= _maxLevel;
        }
    }
}
