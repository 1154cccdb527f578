/*
 * Describes one order board slot for protobuf: a required id, its item requirements and rewards, a
 * name, and start and ready times stored as longs.
 */
using System;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard {
    [ProtoContract]
    [Serializable]
    public class SingleOrderSlotMessage : ProtobufMessage {
        [ProtoMember(1, IsRequired = true)]
        public int id;
        [ProtoMember(2)]
        public SingleOrderItemRequirementMessage[] ticketInfos;
        [ProtoMember(3)]
        public SingleOrderRewardMessage rewards;
        [ProtoMember(4)]
        public long readyTime;
        [ProtoMember(5)]
        public string name;
        [ProtoMember(6)]
        public long startTime;
    }
}
