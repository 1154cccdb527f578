/*
 * Protobuf payload holding the array of order slots; OrderSlotList reads a null array as empty.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard {
    [ProtoContract]
    [Serializable]
    public class OrderSlotListMessage : ProtobufMessage {
        [ProtoMember(1)]
        public SingleOrderSlotMessage[] slots;
    }
}
