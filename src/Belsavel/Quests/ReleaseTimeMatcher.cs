/*
 * Passes once TimeUtils.Now is at or past the stored release time, with both compared as long
 * integers.
 */
using Belsavel.Core;

namespace Belsavel.Quests
{
    public class ReleaseTimeMatcher : IRequirementMatcher
    {
        private long _releaseTime;

        public void SetValueToCompare(long releaseTime)
        {
            _releaseTime = releaseTime;
        }

        public bool Matches()
        {
            return TimeUtils.Now >= _releaseTime;
        }
    }
}
