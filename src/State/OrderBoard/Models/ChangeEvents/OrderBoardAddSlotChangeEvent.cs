/*
 * Change event recording that a ticket was placed in an order board slot, carrying the slot id and
 * the ticket id.
 */
using System;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard.ChangeEvents {
    /// <summary>
    /// SkipConstructor lets protobuf-net create instances without running a constructor, so the
    /// class needs no parameterless one.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    [Serializable]
    public class OrderBoardAddSlotChangeEventMessage : ProtobufMessage, IChangeEvent {
        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }
        [ProtoMember(2)]
        public int slotId;
        [ProtoMember(3)]
        public string ticketId;

        public OrderBoardAddSlotChangeEventMessage(int slotId, string ticketId) {
            ChangeEventMessage = new ChangeEventMessage();
            this.slotId = slotId;
            this.ticketId = ticketId;
        }
    }
}
