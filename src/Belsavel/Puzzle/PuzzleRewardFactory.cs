/*
 * Builds a reward list from a descriptor by reading only its favor points and energy, adding one
 * reward for each that is positive; every other field is ignored, and a null descriptor gives an
 * empty list.
 */
using System.Collections.Generic;
using Belsavel.Rewards;

namespace Belsavel.Puzzle
{
    public class PuzzleRewardFactory : IRewardFactory
    {
        public List<IReward> MakeRewardsWithDescriptor(IRewardDescriptor descriptor)
        {
            List<IReward> rewards = new List<IReward>();
            if (descriptor == null)
            {
                return rewards;
            }

            if (descriptor.FavorPoints > 0)
            {
                rewards.Add(new FavorReward(descriptor.FavorPoints));
            }

            if (descriptor.Energy > 0)
            {
                rewards.Add(new EnergyReward(descriptor.Energy));
            }

            return rewards;
        }
    }
}
