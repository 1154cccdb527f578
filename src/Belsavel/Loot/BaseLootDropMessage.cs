/*
 * Describes one weighted loot drop as a protobuf message, with level bounds, a roll cap and a
 * reward object that is serialized together with its runtime type.
 */
using System;
using ProtoBuf;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Rewards;

namespace Belsavel.Loot
{
    [ProtoContract]
    [System.Serializable]
    public class BaseLootDropMessage : ProtobufMessage, IComparable, ILootDropMessage
    {
        [ProtoMember(1)]
        public int id;

        [ProtoMember(2)]
        public string dropKey;

        [ProtoMember(3)]
        public int minLevel;

        [ProtoMember(4)]
        public int maxLevel;

        [ProtoMember(5)]
        public int maxRolls;

        [ProtoMember(6)]
        public int weight;

        // The reward for this loot drop, allow for this to be dynamically typed.
        [ProtoMember(7, DynamicType = true)]
        public object reward;

        /// <summary>
        /// Orders drops by id alone. An obj of another type fails the cast and throws, and a null
        /// obj fails on the id access.
        /// </summary>
        public int CompareTo(object obj)
        {
            BaseLootDropMessage lootDrop = (BaseLootDropMessage)obj;
            if (this.id < lootDrop.id)
            {
                return -1;
            }
            else if (this.id == lootDrop.id)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// The minimum level is always checked, so minLevel 0 admits every level; maxLevel applies
        /// only when it is positive. Example: minLevel 3 and maxLevel 0 accept level 3 and every
        /// level above it.
        /// </summary>
        public bool IsValid()
        {
            if (UserInfo.Instance.Level < minLevel)
            {
                return false;
            }

            if (maxLevel > 0 && UserInfo.Instance.Level > maxLevel)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Casts the dynamically typed reward. A null reward yields null, but a reward of a type
        /// that doesn't implement the interface throws.
        /// </summary>
        public ILootDropRewardMessage GetLootDropReward()
        {
            return (ILootDropRewardMessage)this.reward;
        }

        /// <summary>
        /// Lets callers that hold only the interface reach concrete fields such as id and maxRolls.
        /// </summary>
        public BaseLootDropMessage BaseLootDrop()
        {
            return this;
        }
    }
}
