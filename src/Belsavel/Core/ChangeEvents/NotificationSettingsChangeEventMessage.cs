/*
 * Protobuf change event that wraps a NotificationSettingsMessage at tag 2, beside the required
 * ChangeEventMessage at tag 1. Only the settings constructor creates the ChangeEventMessage. The
 * parameterless constructor, which protobuf-net uses when reading, leaves it null until a value is
 * read into it.
 */
using Belsavel.Core.GameContext;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class NotificationSettingsChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        public NotificationSettingsChangeEventMessage()
        {
        }

        public NotificationSettingsChangeEventMessage(NotificationSettingsMessage notificationSettings) : this()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
            this.notificationSettings = notificationSettings;
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public NotificationSettingsMessage notificationSettings;
    }
}
