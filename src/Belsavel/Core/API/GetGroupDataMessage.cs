/*
 * Nonblocking API request for getGroupData that carries an access token. The token constructor
 * chains to the parameterless one, so either constructor sets the RequestMessage.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class GetGroupDataMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
    {
        public GetGroupDataMessage()
        {
            RequestMessage = new RequestMessage("getGroupData");
        }

        public GetGroupDataMessage(string accessToken) : this()
        {
            this.accessToken = accessToken;
        }

        [ProtoMember(1, Name = "requestMessage", IsRequired = true)]
        public RequestMessage RequestMessage { get; set; }

        [ProtoMember(2)]
        public string accessToken;
    }
}
