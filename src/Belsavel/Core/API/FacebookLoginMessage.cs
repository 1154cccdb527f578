/*
 * Blocking API request for facebookLogin that carries the Facebook user id, profile JSON, app
 * requests and access token as strings. The four-argument constructor chains to the parameterless
 * one, so the RequestMessage and its blocking call type are set before the fields are filled.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class FacebookLoginMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
    {
        public FacebookLoginMessage()
        {
            RequestMessage = new RequestMessage("facebookLogin");
            RequestMessage.ct = RequestMessage.kBlockingCallType;
        }

        public FacebookLoginMessage(string fbuid, string profileJson, string appRequests, string accessToken) : this()
        {
            this.fbuid = fbuid;
            this.profileJson = profileJson;
            this.appRequests = appRequests;
            this.accessToken = accessToken;
        }

        [ProtoMember(1, Name = "requestMessage", IsRequired = true)]
        public RequestMessage RequestMessage { get; set; }

        [ProtoMember(2)]
        public string fbuid;

        [ProtoMember(3)]
        public string profileJson;

        [ProtoMember(4)]
        public string appRequests;

        [ProtoMember(5)]
        public string accessToken;
    }
}
