/*
 * Protobuf request that carries a device token in field 2; its constructor fills required field 1
 * with a setDeviceToken request message.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class SetDeviceTokenMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
    {
        public SetDeviceTokenMessage()
        {
            RequestMessage = new RequestMessage("setDeviceToken");
        }

        [ProtoMember(1, Name = "requestMessage", IsRequired = true)]
        public RequestMessage RequestMessage { get; set; }

        [ProtoMember(2)]
        public string deviceToken;
    }
}
