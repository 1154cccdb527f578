/*
 * Protobuf change event recording a purchase of all constructable parts for one item id, with the
 * shared header as field 1.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class BuyAllConstructablePartsChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        /// <summary>
        /// Leaves ChangeEventMessage null. Only the itemId constructor creates the header, because
        /// its setter is private.
        /// </summary>
        public BuyAllConstructablePartsChangeEventMessage()
        {
        }

        public BuyAllConstructablePartsChangeEventMessage(int itemId) : this()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
            this.itemId = itemId;
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public int itemId;
    }
}
