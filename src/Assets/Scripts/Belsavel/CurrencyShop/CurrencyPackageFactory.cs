#pragma warning disable 108, 114, 219
using UnityEngine;
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Shop;
using Belsavel.Currency;
using Belsavel.Slots;
namespace Belsavel.CurrencyShop
{
	/// <summary>
	/// Abstract singleton that builds lists of currency shop items. Concrete subclasses supply
	/// favor and coin packages. The shared helper filters a given array through a predicate, and
	/// the standard predicate keeps items of one reward type that pay out more than a threshold.
	/// </summary>
	public abstract class CurrencyPackageFactory : Singleton<CurrencyPackageFactory>
	{
		public delegate bool ICurrencyShopItemsPredicate(ICurrencyShopItem item);
		protected CurrencyPackageFactory()
		{
		}

		/// <summary>
		/// Keeps the items in input order and calls the callback synchronously, even when the list
		/// is empty.
		/// </summary>
		public virtual void GetUpsellPurchaseablesForPredicate(ICurrencyShopItem[] items, ICurrencyShopItemsPredicate filter, Action<List<ICurrencyShopItem>> callback)
		{
			List<ICurrencyShopItem> saleItems = new List<ICurrencyShopItem>();

			for (int index = 0; index < items.Length; index++)
			{
				if (filter(items[index]))
				{
					saleItems.Add(items[index]);
				}
			}

			callback(saleItems);
		}

		/// <summary>
		/// The comparison is strict: with amount 500 and type CASH, an item rewarding 500 cash is
		/// dropped and one rewarding 501 is kept.
		/// </summary>
		public ICurrencyShopItemsPredicate CreateStandardUpsellPredicate(int amount, CurrencyManager.CurrencyType type)
		{
			return (ICurrencyShopItem item) =>
			{
				return item.RewardType == type && item.RewardAmount > amount;
			};
		}

		public abstract void GetFavorPackages(int amount, Action<List<ICurrencyShopItem>> callback);
		public abstract void GetCoinPackages(int amount, Action<List<ICurrencyShopItem>> callback);
	}
}
