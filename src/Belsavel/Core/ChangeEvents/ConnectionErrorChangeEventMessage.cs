/*
 * Protobuf change event that records a connection error under a string identifier. Only the
 * identifier constructor creates the ChangeEventMessage; the parameterless one leaves it null.
 * Because the setter is private, the class's own constructor or deserialization is what fills it.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class ConnectionErrorChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        public ConnectionErrorChangeEventMessage()
        {
        }

        public ConnectionErrorChangeEventMessage(string identifier) : this()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
            this.identifier = identifier;
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public string identifier;
    }
}
