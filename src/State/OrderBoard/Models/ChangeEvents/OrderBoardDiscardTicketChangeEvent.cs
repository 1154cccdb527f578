/*
 * Change event recording that a slot's ticket was discarded, carrying the slot id and the next
 * ticket id.
 */
using System;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard.ChangeEvents {
    /// <summary>
    /// With SkipConstructor, deserialized instances bypass the constructor, so ChangeEventMessage
    /// then comes only from the serialized data, where it is marked required.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    [Serializable]
    public class OrderBoardDiscardTicketChangeEventMessage : ProtobufMessage, IChangeEvent {
        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }
        [ProtoMember(2)]
        public int slotId;
        [ProtoMember(3)]
        public string nextTicketId;

        public OrderBoardDiscardTicketChangeEventMessage(int slotId, string nextTicketId) {
            ChangeEventMessage = new ChangeEventMessage();
            this.slotId = slotId;
            this.nextTicketId = nextTicketId;
        }
    }
}
