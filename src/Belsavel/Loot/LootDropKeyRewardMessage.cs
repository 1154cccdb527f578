/*
 * Reward that points to another loot pool by drop key and grants nothing itself, so getReward
 * yields null.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;
using Belsavel.Rewards;

namespace Belsavel.Loot
{
    [ProtoContract]
    [System.Serializable]
    public class LootDropKeyRewardMessage : ProtobufMessage, ILootDropRewardMessage
    {
        [ProtoMember(1)]
        public string dropKey;

        public IRewardDescriptor getReward()
        {
            return null;
        }
    }
}
