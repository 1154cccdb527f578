/*
 * Server reply listing processed transaction ids and product ids; the constructor creates both
 * lists, so an empty reply yields empty lists, not null.
 */
#pragma warning disable 108, 114, 219
using System.Collections.Generic;
using Belsavel.Core.Protobuf;
using ProtoBuf;
namespace Belsavel.Shop
{
	[ProtoContract]
	public class StoreTransactionResponseMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public List<string> processedIds;
		[ProtoMember(2)]
		public List<string> processedProductIds;
		public StoreTransactionResponseMessage()
		{
			processedIds = new List<string>();
			processedProductIds = new List<string>();
		}
	}
}
