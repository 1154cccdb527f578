/*
 * Wraps another change event so loot results can travel with it. The original event is serialized
 * into a self-describing message in field 2, and field 3 carries a map from integers to integers.
 * The wrapping constructor also fills the required field 1 with a new, empty ChangeEventMessage.
 */
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class LootChangeEventMessage : Belsavel.Core.Protobuf.ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        [ProtoMember(1, IsRequired = true, Name="changeEventMessage")]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2, IsRequired = true)]
        public Belsavel.Core.Protobuf.SelfDescribingProtobufMessage wrappedChangeEventMessage { get; set; }

        [ProtoMember(3)]
        public IntToIntDictionaryMessage lootDropIds;

        public LootChangeEventMessage()
        {
        }

        public LootChangeEventMessage(IChangeEvent message)
        {
            this.wrappedChangeEventMessage = new SelfDescribingProtobufMessage((ISerializableByteArray)message);

            // Plug in the empty ChangeEventMessage for now.
            this.ChangeEventMessage = new ChangeEventMessage();
        }
    }
}
