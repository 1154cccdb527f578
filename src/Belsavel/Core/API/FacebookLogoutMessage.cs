/*
 * Blocking API request for facebookLogout with no payload beyond its RequestMessage. StormAPI may
 * attach queued change events to it when it is sent.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class FacebookLogoutMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
    {
        public FacebookLogoutMessage()
        {
            RequestMessage = new RequestMessage("facebookLogout");
            RequestMessage.ct = RequestMessage.kBlockingCallType;
        }

        [ProtoMember(1, Name = "requestMessage", IsRequired = true)]
        public RequestMessage RequestMessage { get; set; }
    }
}
