/*
 * Passes when the player's level is at least the stored minimum; a level equal to it passes.
 */
using Belsavel.Core;

namespace Belsavel.Quests
{
    public class MinLevelMatcher : IRequirementMatcher
    {
        private int _minLevel;

        public void SetValueToCompare(int minLevel)
        {
            _minLevel = minLevel;
        }

        public bool Matches()
        {
            return UserInfo.Instance.Level >= _minLevel;
        }
    }
}
