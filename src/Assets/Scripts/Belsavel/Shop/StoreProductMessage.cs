/*
 * Server description of one store product, with members 1–10. IsDiscounted is true only for a
 * positive discount, so 0 and negative values count as not discounted.
 */
#pragma warning disable 108, 114, 219
using System;
using Belsavel.Core.Protobuf;
using Belsavel.CurrencyShop;
using UnityEngine;
using ProtoBuf;
namespace Belsavel.Shop
{
	[Serializable, ProtoContract]
	public class StoreProductMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public string productId;
		[ProtoMember(2)]
		public int productType;
		[ProtoMember(3)]
		public int amount;
		[ProtoMember(4)]
		public int priceTier;
		[ProtoMember(5)]
		public int costPriceTier;
		[ProtoMember(6)]
		public int discount;
		[ProtoMember(7)]
		public int flags;
		[ProtoMember(8)]
		public string displayName;
		[ProtoMember(9)]
		public string productImage;
		[ProtoMember(10)]
		public int bannerType;
		public StoreProductMessage()
		{
		}
		public bool IsDiscounted
		{
			get
			{
				return discount > 0;
			}
		}
	}
}
