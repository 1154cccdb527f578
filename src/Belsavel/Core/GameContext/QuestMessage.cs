/*
 * Protobuf definition of a quest. It holds identity and display fields, a chain name, two parent
 * id arrays, its tasks, reward amounts and unlocks, level and rating bounds, three long timing
 * values, a mutually exclusive group id, views for intro and expiration, and an expiration favor
 * cost. The fields are plain public values with no logic of their own.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.GameContext
{
    [Serializable]
    [ProtoContract]
    public class QuestMessage : ProtobufMessage
    {
        /// <summary>
        /// Tags 1 to 30 identify fields on the wire, so changing or reusing a number makes existing
        /// serialized quests read into the wrong field.
        /// </summary>
        [ProtoMember(1)]
        public int questId;

        [ProtoMember(2)]
        public string title;

        [ProtoMember(3)]
        public string icon;

        [ProtoMember(4)]
        public int customType;

        [ProtoMember(5)]
        public string chainName;

        [ProtoMember(6)]
        public int[] parentIds;

        [ProtoMember(7)]
        public int[] orParentIds;

        [ProtoMember(8)]
        public QuestTaskMessage[] tasks;

        [ProtoMember(9)]
        public int rewardCash;

        [ProtoMember(10)]
        public int rewardSecondary;

        [ProtoMember(11)]
        public int rewardExperience;

        [ProtoMember(12)]
        public int rewardFavorPoints;

        [ProtoMember(13)]
        public int rewardFood;

        [ProtoMember(14)]
        public int rewardStars;

        [ProtoMember(15)]
        public int rewardEnergy;

        [ProtoMember(16)]
        public int rewardItemId;

        [ProtoMember(17)]
        public int rewardItemQuantity;

        [ProtoMember(18)]
        public int rewardUnlockItemId;

        [ProtoMember(19)]
        public int rewardUnlockCraftId;

        [ProtoMember(20)]
        public int rewardUnlockExpansionId;

        [ProtoMember(21)]
        public int minLevel;

        [ProtoMember(22)]
        public int maxLevel;

        [ProtoMember(23)]
        public int minRating;

        [ProtoMember(24)]
        public long releaseTime;

        [ProtoMember(25)]
        public long expirationTime;

        [ProtoMember(26)]
        public long timeLimit;

        [ProtoMember(27)]
        public int mutuallyExclusiveGroupId;

        [ProtoMember(28)]
        public IntroViewMessage introView;

        [ProtoMember(29)]
        public ExpirationViewMessage expirationView;

        [ProtoMember(30)]
        public int expirationRewardFavorCost;
    }
}
