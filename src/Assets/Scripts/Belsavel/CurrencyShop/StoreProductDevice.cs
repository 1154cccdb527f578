/*
 * Device store product that holds the caller's purchase callbacks and passes them to IAPAdapter.
 * It acts as the API observer for server verification. The outcome of a purchase comes back
 * through the Handle methods or the server callbacks, and those in turn invoke the stored success,
 * error or cancel callback. Both constructors start with no-op callbacks, so a result that arrives
 * before Purchase is harmless.
 */
#pragma warning disable 108, 114, 219
using System;
using Belsavel.Core.API;
using Belsavel.Core.Protobuf;
using Belsavel.Shop;
namespace Belsavel.CurrencyShop
{
	public abstract class StoreProductDevice : StoreProduct, IAPIRequestObserver
	{
		protected Action _successCallback;
		protected Action<string> _errorCallback;
		protected Action _cancelCallback;

		public StoreProductDevice()
		{
			_successCallback = () => {};
			_errorCallback = (msg) => {};
			_cancelCallback = () => {};
		}

		/// <summary>
		/// Identity, prices and text come from the platform product. Title, image, amount,
		/// discount, banner and type come from the server message, and the banner is cast from its
		/// integer value.
		/// </summary>
		public StoreProductDevice(StoreProductMessage storeProductMessage, IAPProduct iapProduct)
		{
			_successCallback = () => {};
			_errorCallback = (msg) => {};
			_cancelCallback = () => {};
			
			this.ProductId = iapProduct.productId;
			this.Title = storeProductMessage.displayName;
			this.Price = iapProduct.price;
			this.FormattedPrice = iapProduct.formattedPrice;
			this.Description = iapProduct.description;
			this.CurrencyCode = iapProduct.currencyCode;
			this.Image = storeProductMessage.productImage;
			this.Amount = storeProductMessage.amount;
			this.Discount = storeProductMessage.discount;
			this.BannerType = (StoreProductBannerType) storeProductMessage.bannerType;
			_productType = storeProductMessage.productType;
		}
		
		/// <summary>
		/// Overwrites the stored callbacks, so if a second purchase starts before the first
		/// finishes, results are reported to the newer callers.
		/// </summary>
		public override void Purchase(Action successCallback, Action<string> errorCallback, Action cancelCallback)
		{
			_successCallback = successCallback;
			_errorCallback = errorCallback;
			_cancelCallback = cancelCallback;
			IAPAdapter.PurchaseStoreProduct(this.ProductId, new IAPAdapter.TransactionCompleteCallback(this.HandleTransactionSuccess), new Action<string, int>(this.HandleTransactionError), new Action(this.HandleTransactionCancelled));
		}
		
		protected abstract void HandleTransactionSuccess(GooglePurchase googlePurchase);
		
		protected virtual void HandleTransactionError(string errorMsg, int errorCode)
		{
			_errorCallback(errorMsg);
		}
		
		protected void HandleTransactionCancelled()
		{
			_cancelCallback();
		}

		/// <summary>
		/// The cached transaction manager handles the response before success is reported to the
		/// caller.
		/// </summary>
		public void OnAPIRequestSuccess(IAPIRequest request, ResponseMessage response)
		{
			CachedTransactionManager.Instance.OnAPIRequestSuccess(request, response);
			_successCallback();
		}

        public void OnAPIRequestError(IAPIRequest request, ResponseMessage response)
        {
			CachedTransactionManager.Instance.OnAPIRequestError(request, response);
            // A null server message is replaced with a generic text, so the error callback always
            // gets a string.
            string serverErrorMessage = response.ErrorMessage.message ?? "We could not verify this transaction. Please contact customer support.";
            _errorCallback(serverErrorMessage);
        }
	}
}
