/*
 * A protobuf message that pairs an item id with a quantity. It has an empty constructor and a
 * constructor that sets both.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Items
{
	[ProtoContract]
	[Serializable]
	public class ItemQuantityMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public int itemId;

		[ProtoMember(2)]
		public int quantity;

		public ItemQuantityMessage()
		{
		}

		public ItemQuantityMessage(Int32 itemId, Int32 quantity) : this()
		{
			this.itemId = itemId;
			this.quantity = quantity;
		}
	}
}
