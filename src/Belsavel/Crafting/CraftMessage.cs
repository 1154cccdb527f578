/*
 * Protobuf record for one craft recipe, with its time to mature, speed-up cost, product, parts,
 * minimum level and two prices. As an ICurrencyPurchasable it is priced in favor points whenever
 * favorCost is positive, and otherwise in cash at cost.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;
using Belsavel.Currency;
using Belsavel.Items;

namespace Belsavel.Crafting
{
	[Serializable]
	[ProtoContract]
	public class CraftMessage : ProtobufMessage, ICurrencyPurchasable
	{
		[ProtoMember(1)]
		public int craftId = 0;

		[ProtoMember(2)]
		public string name = null;

		[ProtoMember(3, Name="maturity")]
		int _maturity = 0;
		public int Maturity
		{
			get
			{
				return this._maturity;
			}
		}

		[ProtoMember(4)]
		public int fertilizeCost = 0;

		[ProtoMember(5)]
		public ItemQuantityMessage product = null;

		[ProtoMember(6, Name="parts")]
		ItemPartMessage[] _parts = null;
		/// <summary>
		/// Replaces a missing array with an empty one, so callers can loop over parts without a
		/// null check.
		/// </summary>
		public ItemPartMessage[] Parts
		{
			get
			{
				if(this._parts == null)
				{
					this._parts = new ItemPartMessage[0];
				}

				return this._parts;
			}
		}

		[ProtoMember(7)]
		public int minLevel = 0;

		[ProtoMember(8)]
		public int cost = 0;

		[ProtoMember(9)]
		public int favorCost = 0;

		/// <summary>
		/// For craftId 7 this is "craft_7".
		/// </summary>
		public string CraftKey
		{
			get
			{
				return "craft_" + craftId;
			}
		}

		public CurrencyManager.CurrencyType GetCurrencyType()
		{
			if (this.favorCost > 0)
			{
				return CurrencyManager.CurrencyType.FAVORPOINTS;
			}

			return CurrencyManager.CurrencyType.CASH;
		}

		public int GetCurrencyCost()
		{
			if (this.favorCost > 0)
			{
				return this.favorCost;
			}
			return this.cost;
		}
	}
}
