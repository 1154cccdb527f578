/*
 * Wraps a BuyItemChangeEventMessage as field 1 and exposes that message's header. A buy-and-store
 * event therefore carries the same item id, quantity and header as a plain buy.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class BuyAndStoreItemChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        [ProtoMember(1, Name = "buyItemChangeEventMessage", IsRequired = true)]
        public BuyItemChangeEventMessage BuyItemChangeEventMessage { get; private set; }

        public BuyAndStoreItemChangeEventMessage()
        {
        }

        /// <summary>
        /// Quantity becomes 1 through BuyItemChangeEventMessage's one-argument constructor.
        /// </summary>
        public BuyAndStoreItemChangeEventMessage(int itemId) : this()
        {
            this.BuyItemChangeEventMessage = new BuyItemChangeEventMessage(itemId);
        }

        public BuyAndStoreItemChangeEventMessage(int itemId, int quantity) : this()
        {
            this.BuyItemChangeEventMessage = new BuyItemChangeEventMessage(itemId, quantity);
        }

        public ChangeEventMessage ChangeEventMessage
        {
            get
            {
                // Throws NullReferenceException on a parameterless instance until the nested buy
                // message is set.
                return this.BuyItemChangeEventMessage.ChangeEventMessage;
            }
        }
    }
}
