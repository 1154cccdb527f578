/*
 * Change event recording a completed order: its slot, the next ticket id, loot drop ids as an
 * int-to-int dictionary, and a hash.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard.ChangeEvents {
    [ProtoContract]
    [Serializable]
    public class OrderBoardCompleteOrderChangeEventMessage : ProtobufMessage, IChangeEvent {
        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }
        [ProtoMember(2)]
        public int slotId;
        [ProtoMember(3)]
        public string nextTicketId;
        [ProtoMember(4)]
        public IntToIntDictionaryMessage lootDropIds;
        [ProtoMember(5)]
        public string hash;

        public OrderBoardCompleteOrderChangeEventMessage() {
            ChangeEventMessage = new ChangeEventMessage();
        }

        /// <summary>
        /// Fill the fields by calling this after construction; it replaces the constructor's
        /// ChangeEventMessage with a fresh one and wraps the dictionary in an
        /// IntToIntDictionaryMessage.
        /// </summary>
        public void Initialize(int slotId, string nextTicketId, Dictionary<int, int> lootDropIds, string hash) {
            ChangeEventMessage = new ChangeEventMessage();
            this.slotId = slotId;
            this.nextTicketId = nextTicketId;
            this.lootDropIds = new IntToIntDictionaryMessage(lootDropIds);
            this.hash = hash;
        }
    }
}
