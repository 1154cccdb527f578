/*
 * Change event recording a partially completed order: its slot, the next ticket id, a favor
 * amount, loot drop ids and a hash.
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
    public class OrderBoardCompletePartialOrderChangeEventMessage : ProtobufMessage, IChangeEvent {
        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }
        [ProtoMember(2)]
        public int slotId;
        [ProtoMember(3)]
        public string nextTicketId;
        [ProtoMember(4)]
        public int favorAmount;
        [ProtoMember(5)]
        public IntToIntDictionaryMessage lootDropIds;
        [ProtoMember(6)]
        public string hash;

        /// <summary>
        /// The constructor is where ChangeEventMessage is created; Initialize leaves it in place.
        /// </summary>
        public OrderBoardCompletePartialOrderChangeEventMessage() {
            ChangeEventMessage = new ChangeEventMessage();
        }

        /// <summary>
        /// Fills the payload after construction: hashString goes into the hash field, and
        /// lootDropIds is wrapped in an IntToIntDictionaryMessage.
        /// </summary>
        public void Initialize(int slotId, string nextTicketId, int favorAmount, Dictionary<int, int> lootDropIds, string hashString) {
            this.slotId = slotId;
            this.favorAmount = favorAmount;
            this.nextTicketId = nextTicketId;
            this.lootDropIds = new IntToIntDictionaryMessage(lootDropIds);
            hash = hashString;
        }
    }
}
