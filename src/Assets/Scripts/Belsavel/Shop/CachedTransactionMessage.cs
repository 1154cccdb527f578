/*
 * Cached store transaction that keeps the product and transaction ids together with the
 * self-describing API request message.
 */
#pragma warning disable 108, 114, 219
using Belsavel.Core.Protobuf;
using ProtoBuf;
namespace Belsavel.Shop
{
	[ProtoContract]
	public class CachedTransactionMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public string productId;
		[ProtoMember(2)]
		public string transactionId;
		[ProtoMember(3)]
		public SelfDescribingProtobufMessage apiRequestMessage;
	}
}
