/*
 * Pairs the limits for one kind of app request with its history; the constructor creates both as
 * empty messages, so neither starts null.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Social
{
    [Serializable]
    [ProtoContract]
    public class AppRequestInfoMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public AppRequestLimitMessage limits = new AppRequestLimitMessage();

        [ProtoMember(2)]
        public AppRequestHistoryMessage history = new AppRequestHistoryMessage();
    }
}
