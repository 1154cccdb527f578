/*
 * Presents a platform store product as a currency shop item that rewards favor points. Most
 * properties read straight from the wrapped IStoreProduct. Purchase passes the work to the product
 * and turns its parameterless success into a message carrying the reward amount.
 */
#pragma warning disable 108, 114, 219
using UnityEngine;
using System;
using Belsavel.Currency;
using Belsavel.Shop;
using Belsavel.CurrencyShop;
namespace Belsavel.CurrencyShop
{
	public class FavorPackage : ICurrencyShopItem
	{
		private IStoreProduct _storeProduct;
		public FavorPackage(IStoreProduct storeProduct)
		{
			_storeProduct = storeProduct;
		}

		public string Name
		{
			get
			{
				// An empty title becomes null, so callers see one value for "no name".
				if (!string.IsNullOrEmpty(_storeProduct.Title))
				{
					return _storeProduct.Title;
				}

				return null;
			}
		}
		/// <summary>
		/// Converts the store's decimal price to hundredths with rounding, so 4.99 becomes 499 and
		/// a price that could not be parsed becomes 0.
		/// </summary>
		public int Price
		{
			get
			{
				float storePrice = 0;
				storePrice = _storeProduct.NumericPrice;
				float price = storePrice * 100;
				return Mathf.RoundToInt(price);
			}
		}
		
		public string PriceString
		{
			get
			{
				return _storeProduct.PriceString;
			}
		}
		
		public int RewardAmount
		{
			get
			{
				return _storeProduct.Amount;
			}
		}

		public CurrencyManager.CurrencyType RewardType
		{
			get
			{
				return CurrencyManager.CurrencyType.FAVORPOINTS;
			}
		}
		
		public int ItemId
		{
			get
			{
				// Store products carry no item id here, so every favor package reports 0.
				return 0;
			}
		}

		public int Discount
		{
			get
			{
				return _storeProduct.Discount;
			}
		}

		public string ProductId
		{
			get
			{
				return _storeProduct.ProductId;
			}
		}

		public StoreProductType ProductType
		{
			get
			{
				return StoreProductType.FavorPackage;
			}
		}

		public string Image
		{
			get
			{
				return _storeProduct.Image;
			}
		}

		public StoreProductBannerType BannerType
		{
			get
			{
				return _storeProduct.BannerType;
			}
		}
		
		/// <summary>
		/// The success callback is wrapped so that it gets the formatted reward; error and cancel
		/// callbacks pass through unchanged.
		/// </summary>
		public void Purchase(Action<string> successCallback, Action<string> errorCallback, Action cancelCallback)
		{
			Action sCallback = () => { successCallback.Invoke(PurchaseSuccessMsg); };
			_storeProduct.Purchase(sCallback, errorCallback, cancelCallback);
		}

		public string PurchaseSuccessMsg
		{
			get
			{
				// Formats with group separators in the current culture, for example 12000 as
				// "12,000".
				return RewardAmount.ToString("n0");
			}
		}
	}
}
