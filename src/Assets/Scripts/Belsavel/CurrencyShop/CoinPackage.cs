/*
 * Wraps a coin package message as a shop item that is paid for in favor points and rewards cash.
 * Name, item id and cost come from the message's base package. The reward equals the cost unless a
 * subclass overrides RewardAmount. Purchase runs entirely on the client: it checks the balance,
 * moves currency through the CurrencyManager singleton, queues a change event and reports the
 * result through the callbacks.
 */
#pragma warning disable 108, 114, 219
using System;
using Belsavel.Core.ChangeEvents;
using Belsavel.Currency;
using Belsavel.Shop;
namespace Belsavel.CurrencyShop
{
	public class CoinPackage : ICurrencyShopItem
	{
		/// <summary>
		/// Only its BaseCoinPackage is read; it is set once by the constructor.
		/// </summary>
		protected ICoinPackageMessage _coinPackageMessage;
		public CoinPackage(ICoinPackageMessage coinPackageMessage)
		{
			_coinPackageMessage = coinPackageMessage;
		}
		public string Name
		{
			get
			{
				return _coinPackageMessage.BaseCoinPackage.Name;
			}
		}
		public int Price
		{
			get
			{
				return _coinPackageMessage.BaseCoinPackage.FavorCost;
			}
		}
		/// <summary>
		/// Formats with the current culture's group separators; for example, a cost of 1500 shows
		/// as "1,500" where the separator is a comma.
		/// </summary>
		public string PriceString
		{
			get
			{
				int coinPackagePrice = Price;
				return coinPackagePrice.ToString("n0");
			}
		}
		/// <summary>
		/// Virtual so a subclass can give a different reward; here a cost of 1500 favor points
		/// yields 1500 cash.
		/// </summary>
		public virtual int RewardAmount
		{
			get
			{
				return Price;
			}
		}
		public CurrencyManager.CurrencyType RewardType
		{
			get
			{
				return CurrencyManager.CurrencyType.CASH;
			}
		}
		public int ItemId
		{
			get
			{
				return _coinPackageMessage.BaseCoinPackage.ItemId;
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
		public StoreProductType ProductType
		{
			get
			{
				return StoreProductType.CoinPackage;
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
		/// <summary>
		/// Nothing is spent when the balance check fails; otherwise favor points are spent before
		/// cash is added. The change event is added before the success callback runs. The cancel
		/// callback is never used.
		/// </summary>
		public void Purchase(Action<string> successCallback, Action<string> errorCallback, Action cancelCallback)
		{
			if (!Singleton<CurrencyManager>.Instance.CheckIfUserCanAfford(this.Price, CurrencyManager.CurrencyType.FAVORPOINTS))
			{
				errorCallback.Invoke(PurchaseErrorMsg);
				return;
			}
			Singleton<CurrencyManager>.Instance.SpendCurrency(this.Price, CurrencyManager.CurrencyType.FAVORPOINTS);
			Singleton<CurrencyManager>.Instance.AddCurrency(this.RewardAmount, CurrencyManager.CurrencyType.CASH);
			BuyItemChangeEventMessage message = new BuyItemChangeEventMessage(ItemId);
			Singleton<ChangeEventController>.Instance.AddChangeEvent(message);
			successCallback.Invoke(this.PurchaseSuccessMsg);
		}
		/// <summary>
		/// Mixes an ungrouped reward with the grouped price, giving for example "Got 1500 coins.
		/// Spent 1,500 gems".
		/// </summary>
		string PurchaseSuccessMsg
		{
			get
			{
				return "Got " + this.RewardAmount.ToString() + " coins. Spent " + this.PriceString + " gems";
			}
		}
		string PurchaseErrorMsg
		{
			get
			{
				return "You do not have enough gems.";
			}
		}
	}
}
