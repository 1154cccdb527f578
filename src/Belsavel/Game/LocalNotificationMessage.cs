/*
 * A protobuf-serializable local notification whose six tagged fields back the ILocalNotification
 * properties. Each property returns its field unchanged; TimeRemaining is the delay field, and
 * name has no property of its own.
 */
using System;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Game
{
    [Serializable]
    [ProtoContract]
    public class LocalNotificationMessage : ProtobufMessage, ILocalNotification
    {
        /// <summary>
        /// Protobuf identifies fields by these tag numbers, so changing them stops existing
        /// serialized messages from reading back into the right fields.
        /// </summary>
        [ProtoMember(1)]
        public string name;
        [ProtoMember(2)]
        public string header;
        [ProtoMember(3)]
        public string message;
        [ProtoMember(4)]
        public string category;
        [ProtoMember(5)]
        public string summaryText;
        [ProtoMember(6)]
        public long delay;

        public long TimeRemaining
        {
            get { return delay; }
        }

        public string NotificationMessage
        {
            get { return message; }
        }

        public string Header
        {
            get { return header; }
        }

        public string Category
        {
            get { return category; }
        }

        public string SummaryText
        {
            get { return summaryText; }
        }
    }
}
