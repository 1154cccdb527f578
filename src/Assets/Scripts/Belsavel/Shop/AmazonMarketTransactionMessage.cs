/*
 * Protobuf API request for an Amazon store transaction. It carries the required request header
 * plus the user id, token and sku as members 2–4.
 */
#pragma warning disable 108, 114, 219
using Belsavel.Core.API;
using Belsavel.Core.Protobuf;
using Belsavel.Core;
using ProtoBuf;
namespace Belsavel.Shop
{
	[ProtoContract]
	public class AmazonMarketTransactionMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
	{
		[ProtoMember(1, Name = "requestMessage", IsRequired = true)]
		public RequestMessage RequestMessage
		{
			get;
			set;
		}
		[ProtoMember(2)]
		public string userId;
		[ProtoMember(3)]
		public string token;
		[ProtoMember(4)]
		public string sku;
		public AmazonMarketTransactionMessage()
		{
		}
	}
}
