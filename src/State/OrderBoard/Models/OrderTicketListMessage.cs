/*
 * Protobuf payload for the ticket list: tickets in order, whose first entry OrderTicketList treats
 * as the top, plus minimum and maximum ticket counts.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard {
    [ProtoContract]
    [Serializable]
    public class OrderTicketListMessage : ProtobufMessage {
        [ProtoMember(1)]
        public List<SingleOrderTicketMessage> tickets;
        [ProtoMember(2)]
        public int minTickets;
        [ProtoMember(3)]
        public int maxTickets;
    }
}
