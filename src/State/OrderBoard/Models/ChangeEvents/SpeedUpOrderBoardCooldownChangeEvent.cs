/*
 * Change event recording a speed-up of an order board slot's cooldown, carrying the slot id and
 * the favor cost paid.
 */
using System;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard.ChangeEvents {
    [ProtoContract]
    [Serializable]
    public class SpeedUpOrderBoardCooldownChangeEventMessage : ProtobufMessage, IChangeEvent {
        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }
        [ProtoMember(2)]
        public int slotId;
        [ProtoMember(3)]
        public int favorCost;

        /// <summary>
        /// Leaves ChangeEventMessage null; only the two-argument constructor creates it.
        /// </summary>
        public SpeedUpOrderBoardCooldownChangeEventMessage() {
        }

        public SpeedUpOrderBoardCooldownChangeEventMessage(int slotId, int favorCost) {
            ChangeEventMessage = new ChangeEventMessage();
            this.slotId = slotId;
            this.favorCost = favorCost;
        }
    }
}
