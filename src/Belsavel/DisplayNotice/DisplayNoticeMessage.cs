/*
 * Protobuf payload common to notices: an id, a title and body text that the notice views show.
 */
using System;
using ProtoBuf;

namespace Belsavel.DisplayNotice
{
    [Serializable]
    [ProtoContract]
    public class DisplayNoticeMessage : Belsavel.Core.Protobuf.ProtobufMessage
    {
        [ProtoMember(1)]
        public int id;

        [ProtoMember(2)]
        public string title;

        [ProtoMember(3)]
        public string text;
    }
}
