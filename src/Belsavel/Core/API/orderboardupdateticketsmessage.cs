/*
 * Builds the protobuf request that asks the server for the order board ticket list, wrapping a
 * RequestMessage created with the "getOrderBoardTicketList" name.
 */
using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core.API {
    [ProtoContract]
    public class OrderBoardUpdateTicketsMessage : ProtobufMessage, IAPIRequest {
        [ProtoMember(1, Name = "requestMessage", IsRequired = true)]
        public RequestMessage RequestMessage { get; set; }

        public OrderBoardUpdateTicketsMessage(bool blocking) {
            RequestMessage = new RequestMessage("getOrderBoardTicketList");
            RequestMessage.vsdrf = "patch2";
            // ct is set only for blocking requests; otherwise it keeps whatever value
            // RequestMessage gives it.
            if (blocking) {
                RequestMessage.ct = "b";
            }
        }
    }
}
