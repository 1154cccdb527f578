/*
 * Protobuf record that names the item id of a decoration attached to a wall.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContract]
	public class WallDecorationMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public int itemId = 0;
	}
}
