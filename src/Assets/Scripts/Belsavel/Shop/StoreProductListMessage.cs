/*
 * Server list of store products, plus a map keyed by product type; OverwriteList makes
 * deserialization replace the array instead of adding to it.
 */
#pragma warning disable 108, 114, 219
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;
namespace Belsavel.Shop
{
	[Serializable, ProtoContract]
	public class StoreProductListMessage : ProtobufMessage
	{
		[ProtoMember(1, OverwriteList = true)]
		public StoreProductMessage[] products;
		[ProtoMember(2)]
		public StoreProductTypeToMapMessage productsByType;
		public StoreProductListMessage()
		{
		}
	}
}
