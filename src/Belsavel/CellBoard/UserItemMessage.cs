/*
 * Protobuf record that pairs an item id with a count. The parameterless constructor leaves both at
 * zero.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContract]
	public class UserItemMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public int itemId = 0;

		[ProtoMember(2)]
		public int count = 0;

		public UserItemMessage()
		{
		}

		public UserItemMessage(int itemId, int count)
		{
			this.itemId = itemId;
			this.count = count;
		}
	}
}
