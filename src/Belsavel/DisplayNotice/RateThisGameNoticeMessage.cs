/*
 * Protobuf notice holding the shared notice text and a URL. Its controller name is the class that
 * DisplayNotices creates by reflection to show it.
 */
using System;
using ProtoBuf;

namespace Belsavel.DisplayNotice
{
    [Serializable]
    [ProtoContract]
    public class RateThisGameNoticeMessage : Belsavel.Core.Protobuf.ProtobufMessage, INoticeMessage
    {
        [ProtoMember(1)]
        public DisplayNoticeMessage displayNotice;

        [ProtoMember(2)]
        public string url;

        public DisplayNoticeMessage DisplayNotice { get { return displayNotice; } }
        public string ControllerNamespaceAndClassName { get { return "Belsavel.DisplayNotice.RateThisGameNoticeViewController"; } }
    }
}
