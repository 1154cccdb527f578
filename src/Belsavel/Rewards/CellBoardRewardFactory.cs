/*
 * Turns a reward descriptor into a list of rewards, one per positive field, always in this order:
 * cash, cash2, food, favor points, experience, stars, energy, item, then unlocked item, craft and
 * expansion. A null descriptor gives an empty list, and zero or negative amounts add nothing. For
 * example, Cash 100 and Energy 5 give a cash reward followed by an energy reward.
 */
using System.Collections.Generic;

namespace Belsavel.Rewards
{
    public class CellBoardRewardFactory : IRewardFactory
    {
        public List<IReward> MakeRewardsWithDescriptor(IRewardDescriptor descriptor)
        {
            List<IReward> rewards = new List<IReward>();
            if (descriptor == null)
            {
                return rewards;
            }

            if (descriptor.Cash > 0)
            {
                rewards.Add(new CashReward(descriptor.Cash));
            }

            if (descriptor.Cash2 > 0)
            {
                rewards.Add(new Cash2Reward(descriptor.Cash2));
            }

            if (descriptor.Food > 0)
            {
                rewards.Add(new FoodReward(descriptor.Food));
            }

            if (descriptor.FavorPoints > 0)
            {
                rewards.Add(new FavorReward(descriptor.FavorPoints));
            }

            if (descriptor.Experience > 0)
            {
                rewards.Add(new ExperienceReward(descriptor.Experience));
            }

            if (descriptor.Stars > 0)
            {
                rewards.Add(new StarsReward(descriptor.Stars));
            }

            if (descriptor.Energy > 0)
            {
                rewards.Add(new EnergyReward(descriptor.Energy));
            }

            // An item reward needs both an id and a quantity above zero, and it carries the
            // descriptor's apply and storage-check flags.
            if (descriptor.ItemId > 0 && descriptor.ItemQuantity > 0)
            {
                rewards.Add(new ItemReward(descriptor.ItemId, descriptor.ItemQuantity, descriptor.ApplyItemReward, descriptor.CheckStorageCapacity));
            }

            if (descriptor.UnlockItemId > 0)
            {
                rewards.Add(new UnlockItemReward(descriptor.UnlockItemId));
            }

            if (descriptor.UnlockCraftId > 0)
            {
                rewards.Add(new UnlockCraftReward(descriptor.UnlockCraftId));
            }

            if (descriptor.UnlockExpansionId > 0)
            {
                rewards.Add(new UnlockExpansionReward(descriptor.UnlockExpansionId));
            }

            return rewards;
        }
    }
}
