/*
 * Protobuf change event recording the purchase of an item id in a given quantity, with the shared
 * header as field 1.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class BuyItemChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        /// <summary>
        /// Leaves the header null; the two-argument constructor is the one that creates it.
        /// </summary>
        public BuyItemChangeEventMessage()
        {
        }

        /// <summary>
        /// Records a single purchase, so BuyItemChangeEventMessage(5) stores itemId 5 with quantity
        /// 1.
        /// </summary>
        public BuyItemChangeEventMessage(int itemId) : this(itemId, 1)
        {
        }

        public BuyItemChangeEventMessage(int itemId, int quantity) : this()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
            this.itemId = itemId;
            this.quantity = quantity;
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public int itemId;

        [ProtoMember(3)]
        public int quantity;
    }
}
