/*
 * Protobuf list of notices; DynamicType lets each entry carry its own concrete message type.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Belsavel.DisplayNotice
{
    [Serializable]
    [ProtoContract]
    public class DisplayNoticesMessage : Belsavel.Core.Protobuf.ProtobufMessage
    {
        [ProtoMember(1, DynamicType = true)]
        public List<object> displayNotices;
    }
}
