/*
 * Shows one purchasable currency package in the shop's collection view and turns a buy tap into a
 * purchase. CurrencyShopViewController builds a CurrencyItemViewController for each item and
 * passes it to Configure, which fills the image, banner, name and price labels from it. The buy
 * button goes through that same controller. The controller shows a processing dialog and starts
 * the purchase, and on every outcome it dismisses that dialog before running the matching
 * post-purchase action supplied by the shop.
 */
namespace Belsavel.Game.UI
{
	using S8Core = Belsavel.Core;
	using Belsavel.Core;
	using UnityEngine;
	using UnityEngine.UI;
	using SUI = Belsavel.UI;
    using System;

	//========================================================================
	public class CurrencyItemView : MonoBehaviour, S8Core.IConfigurable<CurrencyItemViewController>, SUI.ICollectionViewElement
	{
		[SerializeField]
        private Image _itemImage;
        [SerializeField]
        private Image _banner;
        [SerializeField]
        private SUI.FontController _packageName;

		/// <summary>
		/// Can be left unassigned on prefabs that show no struck-out price, because Configure
		/// checks it for null.
		/// </summary>
		[SerializeField]
        private SUI.FontController _originalPrice;
        [SerializeField]
        private SUI.FontController _currentPrice; 

        [SerializeField]
        private SUI.FontController _currencyAmount;

		private CurrencyItemViewController _controller = null;

		public void Configure(CurrencyItemViewController controller)
		{
			_controller = controller;

            _itemImage.AsyncLoadSprite(_controller.imageName);

            SetupBanner();
            
            if (_controller.item.Name == null)
            {
                _packageName.text = string.Empty;
            }
            else
            {
                _packageName.text = _controller.item.Name;
            }

            // The original price appears only for a discounted item that has a base product, the
            // same test SetupBanner and GetElementName use for the sale look; otherwise the label
            // keeps the prefab's text.
            if (_originalPrice != null && _controller.item.Discount > 0 && _controller.baseItem != null)
            {
                _originalPrice.text = _controller.baseItem.PriceString;
            }

            _currentPrice.text = _controller.item.PriceString;

            // The n0 format uses the current culture's group separator and no decimals, so 12500
            // becomes "12,500" under an English culture.
            _currencyAmount.text = string.Format("{0:n0}", _controller.item.RewardAmount);
		}

        /// <summary>
        /// Position of this element in the shop's item list. OnSetupElement reads it to fetch the
        /// item, so it must be set before that call.
        /// </summary>
        public int Index { get; set; }

        //----------------------------------------------------
        public void OnBuyButtonPressed()
        {
            _controller.OnBuyButtonPressed();
        }

        /// <summary>
        /// The sale tag takes priority over the item's own banner type. A BannerType other than
        /// None, BestValue or MostPopular still activates the banner but loads no sprite.
        /// </summary>
        public void SetupBanner()
        {
            // Use the sale tag.
            if (_controller.item.Discount > 0 && _controller.baseItem != null)
            {
                _banner.AsyncLoadSprite("iap_tag_sale.png");
                _banner.gameObject.SetActive(true);
            }
            else if (_controller.item.BannerType != Belsavel.CurrencyShop.StoreProductBannerType.None)
            {
                if (_controller.item.BannerType == Belsavel.CurrencyShop.StoreProductBannerType.BestValue)
                {
	                _banner.AsyncLoadSprite("iap_tag_best_value.png");    
	            }
	            else if (_controller.item.BannerType == Belsavel.CurrencyShop.StoreProductBannerType.MostPopular)
	            {
	            	_banner.AsyncLoadSprite("iap_tag_most_popular.png");    
	            }
	            
	            _banner.gameObject.SetActive(true);
            }
            else 
            {
                _banner.gameObject.SetActive(false);
            }
        }
	}

    //========================================================================
    public class CurrencyItemViewController
    {
        /// <summary>
        /// Set by OnSetupElement; baseItem stays null when the item has no base product, which
        /// turns off the sale look.
        /// </summary>
        public Belsavel.CurrencyShop.ICurrencyShopItem item = null;
        public Belsavel.CurrencyShop.ICurrencyShopItem baseItem = null;
        public string imageName = null;

        /// <summary>
        /// Default to no-op delegates; the callbacks still check for null in case a caller assigns
        /// null.
        /// </summary>
        public System.Action PostPurchaseSuccessAction = () => { };
        public System.Action PostPurchaseCancelAction  = () => { };
        public System.Action PostPurchaseErrorAction   = () => { };

        public void OnBuyButtonPressed()
        {
            SUI.ProcessingViewController.Present(new SUI.ProcessingViewController("ProcessingViewDialog"), SUI.ViewPresentation.Immediate);
            // The arguments are in the order success, error, cancel, and each callback dismisses
            // the processing dialog shown just above.
            item.Purchase(PurchaseSuccessCallback, PurchaseErrorCallback, CancelPurchaseCallback);
        }

        private void PurchaseSuccessCallback(string successMsg)
        {
            SUI.ProcessingViewController.Dismiss();
            // The success action is handed to the message view as its last callback instead of
            // being run here.
            var messageVC = new SUI.MessageViewController(null, successMsg, "GemsPurchasedDialog", null, null, () => {
                if(PostPurchaseSuccessAction != null) PostPurchaseSuccessAction();
            });
            SUI.MessageViewController.Present(messageVC, SUI.ViewPresentation.Immediate);
        }

        private void PurchaseErrorCallback(string errorMsg)
        {
            SUI.ProcessingViewController.Dismiss();
            // The store's errorMsg is not shown; the dialog uses localized header and body strings
            // instead.
            var messageVC = new SUI.MessageViewController(S8Core.AppStrings.Instance.StringForKey("DIALOG:HEADER_FAILURE"), S8Core.AppStrings.Instance.StringForKey("CURRENCY_PURCHASED:FAILED"), "MessageDialog", null, null, () => {
                if(PostPurchaseErrorAction != null) PostPurchaseErrorAction();
            });
            SUI.MessageViewController.Present(messageVC, SUI.ViewPresentation.Immediate);
        }

        /// <summary>
        /// A cancel shows no message and runs the cancel action at once.
        /// </summary>
        private void CancelPurchaseCallback()
        {
            SUI.ProcessingViewController.Dismiss();
            if(PostPurchaseCancelAction != null) PostPurchaseCancelAction();
        }
    }
}
