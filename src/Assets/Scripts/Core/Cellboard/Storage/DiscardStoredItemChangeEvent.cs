/*
 * Protobuf message that asks the server to discard a given quantity of one stored item;
 * StorageModel queues it through the change event controller.
 */
using UnityEngine;
using Belsavel.Core.Protobuf;
using ProtoBuf;

// Tells the server that we need to discard some stored items
namespace Belsavel.Core.ChangeEvents
{
  [ProtoContract]
  public class DiscardStoredItemChangeEventMessage : ProtobufMessage, IChangeEvent
  {
    /// <summary>
    /// The field numbers define the wire format, and this header is required.
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public ChangeEventMessage ChangeEventMessage { get; set; }

    [ProtoMember(2)]
    public int itemId;

    [ProtoMember(3)]
    public int quantity;

    public DiscardStoredItemChangeEventMessage() : base()
    {
    }

    public DiscardStoredItemChangeEventMessage(int itemId, int quantity) : this()
    {
      ChangeEventMessage = new ChangeEventMessage();
      this.itemId = itemId;
      this.quantity = quantity;

    }

  }
}
