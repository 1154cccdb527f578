/*
 * Describes one order ticket for protobuf: its id, its per-item requirements, its rewards and a
 * name.
 */
using System;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard {
    [ProtoContract]
    [Serializable]
    public class SingleOrderTicketMessage : ProtobufMessage {
        /// <summary>
        /// OrderTicketList.LoadById matches tickets against this value.
        /// </summary>
        [ProtoMember(1)]
        public string id;
        [ProtoMember(2)]
        public SingleOrderItemRequirementMessage[] itemRequirements;
        [ProtoMember(3)]
        public SingleOrderRewardMessage rewards;
        [ProtoMember(4)]
        public string name;
    }
}
