/*
 * Serialized coin package record holding an item id, a name and a favor point cost. The fields are
 * protobuf members 1–3 and are also Unity-serialized, and they are exposed read-only.
 */
#pragma warning disable 108, 114, 219
using System;
using Belsavel.Core.Protobuf;
using UnityEngine;
using ProtoBuf;
namespace Belsavel.CurrencyShop
{
	[Serializable, ProtoContract]
	public class CoinPackageMessage : ProtobufMessage
	{
		[SerializeField, ProtoMember(1, Name = "itemId")]
		int _itemId;
		[SerializeField, ProtoMember(2, Name = "name")]
		string _name;
		[SerializeField, ProtoMember(3, Name = "favorCost")]
		int _favorCost;
		public CoinPackageMessage()
		{
		}
		public int ItemId
		{
			get
			{
				return _itemId;
			}
		}
		public string Name
		{
			get
			{
				return _name;
			}
		}
		public int FavorCost
		{
			get
			{
				return _favorCost;
			}
		}
	}
}
