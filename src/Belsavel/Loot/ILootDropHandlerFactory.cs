/*
 * Applies a list of drop rewards on behalf of a loot drop change event.
 */
using System.Collections.Generic;
using Belsavel.Rewards;

namespace Belsavel.Loot
{
    public interface ILootDropHandlerFactory
    {
        void ApplyReward(List<IRewardDescriptor> dropRewards, ILootDropChangeEvent lootDropChangeEvent);
    }
}
