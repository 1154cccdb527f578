/*
 * Protobuf container for the four app request infos: ask-for-help send and accept, and gift send
 * and accept. Fields may be null, which FacebookUserInfo handles.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Social
{
    [Serializable]
    [ProtoContract]
    public class FacebookUserInfoMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public AppRequestInfoMessage askForHelpSend;

        [ProtoMember(2)]
        public AppRequestInfoMessage askForHelpAccept;

        [ProtoMember(3)]
        public AppRequestInfoMessage giftSend;

        [ProtoMember(4)]
        public AppRequestInfoMessage giftAccept;
    }
}
