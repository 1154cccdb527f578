/*
 * Settable reward descriptor whose fields start at zero, false or null, except ApplyItemReward,
 * which starts true. A fresh descriptor therefore produces no rewards from either factory here
 * until amounts are set.
 */
namespace Belsavel.Rewards
{
    public class RewardDescriptor : IRewardDescriptor
    {
        public int Cash { get; set; }
        public int Cash2 { get; set; }
        public int Experience { get; set; }
        public int FavorPoints { get; set; }
        public int Food { get; set; }
        public int Stars { get; set; }
        public int Energy { get; set; }
        public int ItemId { get; set; }
        public int ItemQuantity { get; set; }
        public bool ApplyItemReward { get; set; }
        public bool CheckStorageCapacity { get; set; }
        public int UnlockItemId { get; set; }
        public int UnlockCraftId { get; set; }
        public int UnlockExpansionId { get; set; }
        public string Title { get; set; }

        public RewardDescriptor()
        {
            ApplyItemReward = true;
        }
    }
}
