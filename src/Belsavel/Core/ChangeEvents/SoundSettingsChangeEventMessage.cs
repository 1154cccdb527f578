/*
 * Sound settings counterpart of the notification event: a SoundSettingsMessage at tag 2 and a
 * required ChangeEventMessage at tag 1. Only the settings constructor creates the
 * ChangeEventMessage; the parameterless one leaves it null until a value is read into it.
 */
using Belsavel.Core.GameContext;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class SoundSettingsChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        public SoundSettingsChangeEventMessage()
        {
        }

        public SoundSettingsChangeEventMessage(SoundSettingsMessage soundSettings) : this()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
            this.soundSettings = soundSettings;
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public SoundSettingsMessage soundSettings;
    }
}
