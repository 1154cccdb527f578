/*
 * Protobuf API request for an Apple store transaction. The parameterless constructor serves
 * deserialization. The StoreProduct constructor fills the request with the product id, a new
 * "QA_"-prefixed GUID as transaction id, a fixed receipt text, status "purchased", quantity 1 and
 * empty price and currency, so every instance has a distinct transaction id. The vsdrf and ct
 * header values match those used in the Google Play request.
 */
#pragma warning disable 108, 114, 219
using System;
using Belsavel.Core.API;
using Belsavel.Core.Protobuf;
using Belsavel.Core;
using Belsavel.CurrencyShop;
using ProtoBuf;
namespace Belsavel.Shop
{
	[ProtoContract]
	public class AppleStoreTransactionMessage : ProtobufMessage, IAPIRequest, ISerializableByteArray
	{
		[ProtoMember(1, Name = "requestMessage", IsRequired = true)]
		public RequestMessage RequestMessage
		{
			get;
			set;
		}

		[ProtoMember(2)]
		public string productIdentifier;
		[ProtoMember(3)]
		public string transactionIdentifier;
		[ProtoMember(4)]
		public string transactionReceipt;
		[ProtoMember(5)]
		public string status;
		[ProtoMember(6)]
		public int quantity;
		[ProtoMember(7)]
		public string localPrice;
		[ProtoMember(8)]
		public string currencyCode;

		public AppleStoreTransactionMessage()
		{
		}

		public AppleStoreTransactionMessage(StoreProduct storeProduct)
		{
			RequestMessage = new RequestMessage("processProtobufAppleStoreTransaction");
			RequestMessage.vsdrf = "patch2";
			RequestMessage.ct = "b";
			productIdentifier = storeProduct.ProductId;
			transactionIdentifier = "QA_" + Guid.NewGuid();
			transactionReceipt = "QA PURCHASE RECEIPT";
			status = "purchased";
			quantity = 1;
			localPrice = string.Empty;
			currencyCode = string.Empty;
		}
	}
}
