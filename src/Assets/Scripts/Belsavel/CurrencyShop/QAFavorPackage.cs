#pragma warning disable 108, 114, 219
using System;
using Belsavel.Currency;
using Belsavel.Shop;
namespace Belsavel.CurrencyShop
{
	/// <summary>
	/// A fixed test item that costs 0, shows a fixed name and price text, and pays 777 gems.
	/// </summary>
	public class QAFavorPackage : ICurrencyShopItem
	{
		/// <summary>
		/// The productId argument is not stored, and ProductId is always empty.
		/// </summary>
		public QAFavorPackage(string productId)
		{
		}
		
		public string Name
		{
			get
			{
				return "Haxxor Gems";
			}
		}
		
		public int Price
		{
			get
			{
				return 0;
			}
		}
		
		public string PriceString
		{
			get
			{
				return "Your Kidney";
			}
		}
		
		public int RewardAmount
		{
			get
			{
				return 777;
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
				return 0;
			}
		}

		public int Discount
		{
			get
			{
				return 0;
			}
		}

		public string ProductId
		{
			get
			{
				return string.Empty;
			}
		}

		public string Image
		{
			get
			{
				return string.Empty;
			}
		}

		public StoreProductBannerType BannerType
		{
			get
			{
				return StoreProductBannerType.None;
			}
		}

		public StoreProductType ProductType
		{
			get
			{
				return StoreProductType.FavorPackage;
			}
		}

		public void Purchase(Action<string> successCallback, Action<string> errorCallback, Action cancelCallback)
		{
		}
	}
}
