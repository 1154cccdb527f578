/*
 * Nonblocking API request for getLeaderboard that carries an access token. The token constructor
 * chains to the parameterless one, so either constructor sets the RequestMessage.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class GetLeaderboardMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
    {
        public GetLeaderboardMessage()
        {
            RequestMessage = new RequestMessage("getLeaderboard");
        }

        public GetLeaderboardMessage(string accessToken) : this()
        {
            this.accessToken = accessToken;
        }

        [ProtoMember(1, Name = "requestMessage", IsRequired = true)]
        public RequestMessage RequestMessage { get; set; }

        [ProtoMember(2)]
        public string accessToken;
    }
}
