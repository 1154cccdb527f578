/*
 * Protobuf-serializable item record that wraps a shared ItemMessage and adds bonus type and
 * amount, cost, favor cost and description; BaseItem returns the wrapped message.
 */
using Belsavel.Core.Context;
using Belsavel.Items;
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
    [global::System.Serializable, ProtoContract()]
    public class AppItemMessage : ProtobufMessage, Belsavel.Items.IItemMessage
    {
        /// <summary>
        /// Tag numbers identify fields on the wire, so changing or reusing one breaks reading data
        /// serialized earlier.
        /// </summary>
        [ProtoMember(1)]
        public ItemMessage baseItem;
        [ProtoMember(2)]
        public BonusType bonusType;
        [ProtoMember(3)]
        public float bonusAmount;
        [ProtoMember(4)]
        public int cost;
        [ProtoMember(5)]
        public int favorCost;
        [ProtoMember(6)]
        public string description;
    
        public ItemMessage BaseItem
        {
            get
            {
                return this.baseItem;
            } 
        }
    }
}
