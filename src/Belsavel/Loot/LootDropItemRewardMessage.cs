/*
 * Loot reward that grants a quantity of one item. Each getReward call builds a new
 * RewardDescriptor from the two fields and takes the storage-capacity check flag from the shared
 * constants.
 */
using System;
using ProtoBuf;
using Belsavel.Core.AppConstants;
using Belsavel.Core.Protobuf;
using Belsavel.Rewards;

namespace Belsavel.Loot
{
    [ProtoContract]
    [System.Serializable]
    public class LootDropItemRewardMessage : ProtobufMessage, ILootDropRewardMessage
    {
        [ProtoMember(1)]
        public int itemId;

        [ProtoMember(2)]
        public int itemQuantity;

        public IRewardDescriptor getReward()
        {
            RewardDescriptor rewardDescriptor = new RewardDescriptor();
            rewardDescriptor.ItemId = itemId;
            rewardDescriptor.ItemQuantity = itemQuantity;
            rewardDescriptor.CheckStorageCapacity = SharedConstants.Instance.CheckStorageCapacityForLoot;
            return rewardDescriptor;
        }
    }
}
