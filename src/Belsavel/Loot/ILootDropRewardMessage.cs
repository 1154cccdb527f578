/*
 * Message that yields the reward descriptor for a loot drop.
 */
using Belsavel.Rewards;

namespace Belsavel.Loot
{
    public interface ILootDropRewardMessage
    {
        IRewardDescriptor getReward();
    }
}
