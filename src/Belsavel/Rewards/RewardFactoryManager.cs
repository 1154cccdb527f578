/*
 * Static holder of the current reward factory, a PuzzleRewardFactory until SetFactory replaces it;
 * the setter stores any value, null included.
 */
using Belsavel.Puzzle;

namespace Belsavel.Rewards
{
    public static class RewardFactoryManager
    {
        private static IRewardFactory _factory = new PuzzleRewardFactory();

        public static void SetFactory(IRewardFactory factory)
        {
            _factory = factory;
        }

        public static IRewardFactory GetFactory()
        {
            return _factory;
        }
    }
}
