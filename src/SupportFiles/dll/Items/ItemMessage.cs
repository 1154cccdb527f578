/*
 * An item entry as a protobuf message, holding an id, a name, a quantity, icon and label strings,
 * and a bonus amount. The quantity is private and is read through a static hook list.
 */
using System;
using ProtoBuf;
using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.Items
{
	[Serializable]
	[ProtoContract]
	public class ItemMessage: ProtobufMessage
	{
		/// <summary>
		/// Quantity passes its stored value through this shared list on every read, for all
		/// instances.
		/// </summary>
		public static HookList<ItemMessage,int> quantityHooks = new NullHookList<ItemMessage,int>();
		[ProtoMember(1)]
		public int itemId = 0;

		[ProtoMember(2)]
		public string name = null;

		[ProtoMember(3,Name="quantity")]
		int _quantity = 0;
		public int Quantity
		{
			get
			{
				return ItemMessage.quantityHooks.Apply(this,this._quantity);
			}
		}
		[ProtoMember(4)]
		public string icon = null;

		[ProtoMember(5)]
		public string labelReplacement = null;

		[ProtoMember(6)]
		public int bonusAmount = 0;

		public ItemMessage()
		{
		}

		/// <summary>
		/// The only way to set the private quantity from outside deserialization.
		/// </summary>
		public ItemMessage(int itemId, int quantity) : this()
		{
			this.itemId = itemId;
			this._quantity = quantity;
		}

		/// <summary>
		/// The numeric itemId as a string, rebuilt on each read.
		/// </summary>
		public string ItemKey
		{
			get
			{
				return itemId.ToString();
			}
		}
	}
}
