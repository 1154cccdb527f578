/*
 * Protobuf history for one kind of app request: the latest timestamp and the number of requests.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Social
{
    [Serializable]
    [ProtoContract]
    public class AppRequestHistoryMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public long latestTimestamp;

        [ProtoMember(2)]
        public int numOfRequests;
    }
}
