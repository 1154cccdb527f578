/*
 * Protobuf API request that sends a Google Play purchase to the server. The request header names
 * the Android transaction endpoint. The body carries the product id, the purchase's original JSON
 * and its signature, which are the data the server uses to verify the purchase.
 */
#pragma warning disable 108, 114, 219
using Belsavel.Core.API;
using Belsavel.Core.Protobuf;
using Belsavel.Core;
using ProtoBuf;
namespace Belsavel.Shop
{
	[ProtoContract]
	public class GooglePlayTransactionMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
	{
		[ProtoMember(1, Name = "requestMessage", IsRequired = true)]
		public RequestMessage RequestMessage
		{
			get;
			set;
		}
		[ProtoMember(2)]
		public string id;
		[ProtoMember(3)]
		public string data;
		[ProtoMember(4)]
		public string signature;

		public GooglePlayTransactionMessage()
		{
		}

		public GooglePlayTransactionMessage(GooglePurchase googlePurchase)
		{
			RequestMessage = new RequestMessage("processProtobufAndroidMarketTransactions");
			RequestMessage.vsdrf = "patch2";
			RequestMessage.ct = "b";
			id = googlePurchase.productId;
			data = googlePurchase.originalJson;
			signature = googlePurchase.signature;
		}
	}
}
