/*
 * API request for the applyChanges method. It is marked as a blocking call, so StormAPI can
 * piggyback queued change events onto it before sending.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class ApplyChangesMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
    {
        public ApplyChangesMessage()
        {
            RequestMessage = new RequestMessage("applyChanges");
            RequestMessage.ct = RequestMessage.kBlockingCallType;
        }

        [ProtoMember(1, Name = "requestMessage", IsRequired = true)]
        public RequestMessage RequestMessage { get; set; }
    }
}
