/*
 * Nonblocking API request for getNews with no payload beyond its RequestMessage, so StormAPI sends
 * it without piggybacked change events.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class GetNewsMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
    {
        public GetNewsMessage()
        {
            RequestMessage = new RequestMessage("getNews");
        }

        [ProtoMember(1, Name = "requestMessage", IsRequired = true)]
        public RequestMessage RequestMessage { get; set; }
    }
}
