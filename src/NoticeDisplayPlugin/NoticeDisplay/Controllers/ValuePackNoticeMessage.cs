/*
 * Protobuf-serialized notice that holds its DisplayNoticeMessage in field 1 and names, as a
 * string, the controller class that displays it.
 */
using System;
using ProtoBuf;

namespace Belsavel.DisplayNotice
{
    [Serializable]
    [ProtoContract]
    public class ValuePackNoticeMessage : Belsavel.Core.Protobuf.ProtobufMessage, INoticeMessage
    {
        [ProtoMember(1)]
        public DisplayNoticeMessage displayNotice;

        public DisplayNoticeMessage DisplayNotice { get { return displayNotice; } }
        public string ControllerNamespaceAndClassName { get { return "Belsavel.Game.ValuePackViewController"; } }
    }
}
