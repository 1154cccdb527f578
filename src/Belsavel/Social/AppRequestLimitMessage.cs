/*
 * Protobuf limits for one kind of app request: a maximum count, a time frame and a cooldown.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Social
{
    [Serializable]
    [ProtoContract]
    public class AppRequestLimitMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public int maxLimit;

        [ProtoMember(2)]
        public int timeFrame;

        [ProtoMember(3)]
        public int cooldown;
    }
}
