/*
 * Nonblocking API request for login that reports the client's system data version and patch id as
 * strings. Both stay null unless the caller sets them.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class LoginMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
    {
        public LoginMessage()
        {
            RequestMessage = new RequestMessage("login");
        }

        [ProtoMember(1, Name = "requestMessage", IsRequired = true)]
        public RequestMessage RequestMessage { get; set; }

        [ProtoMember(2)]
        public string systemDataVersion;

        [ProtoMember(3)]
        public string systemDataPatchId;
    }
}
