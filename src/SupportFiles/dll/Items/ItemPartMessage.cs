/*
 * A protobuf message that pairs a part id with a quantity.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Items
{
	[Serializable]
	[ProtoContract]
	public class ItemPartMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public int partId;
		
		[ProtoMember(2)]
		public int quantity;
		
		public ItemPartMessage()
		{
		}
	}
}
