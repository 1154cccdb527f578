/*
 * API request for the debugForceSDVUpdate method. It is not marked blocking, so StormAPI attaches
 * no change events to it.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class DebugForceSDVUpdateMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
    {
        public DebugForceSDVUpdateMessage()
        {
            RequestMessage = new RequestMessage("debugForceSDVUpdate");
        }

        [ProtoMember(1, Name = "requestMessage", IsRequired = true)]
        public RequestMessage RequestMessage { get; set; }
    }
}
