/*
 * Passes when the star total from PuzzleLevelProgressDictionary is at least the stored minimum
 * rating, inclusive.
 */
using Belsavel.Puzzle;

namespace Belsavel.Quests
{
    public class MinRatingMatcher : IRequirementMatcher
    {
        private int _minRating;

        public void SetValueToCompare(string key, int minRating)
        {
            _minRating = minRating;
        }

        public bool Matches()
        {
            return PuzzleLevelProgressDictionary.Instance.TotalStars() >= _minRating;
        }
    }
}
