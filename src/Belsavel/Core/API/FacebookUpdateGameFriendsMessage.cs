/*
 * Nonblocking API request for facebookUpdateGameFriends that sends a friends list as a JSON
 * string. The one-argument constructor chains to the parameterless one, so the RequestMessage is
 * set first.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class FacebookUpdateGameFriendsMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
    {
        public FacebookUpdateGameFriendsMessage()
        {
            RequestMessage = new RequestMessage("facebookUpdateGameFriends");
        }

        public FacebookUpdateGameFriendsMessage(string friendsJson) : this()
        {
            this.friendsJson = friendsJson;
        }

        [ProtoMember(1, Name = "requestMessage", IsRequired = true)]
        public RequestMessage RequestMessage { get; set; }

        [ProtoMember(2)]
        public string friendsJson;
    }
}
