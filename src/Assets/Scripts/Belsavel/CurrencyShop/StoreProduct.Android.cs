/*
 * Android store product that records each completed purchase locally and then sends it to the
 * server for verification. If the purchase fails with kNullDataError, it tries to recover by
 * reloading the product list and restoring the cached transaction. Restore results arrive through
 * static CachedTransactionManager events. This instance subscribes to them only while a restore is
 * pending and unsubscribes on success or failure.
 */
#pragma warning disable 108, 114, 219
using System;
using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Shop;
namespace Belsavel.CurrencyShop
{
	public class StoreProductAndroid : StoreProductDevice
	{
		public StoreProductAndroid(StoreProductMessage storeProductMessage, IAPProduct iapProduct) : base(storeProductMessage, iapProduct)
		{
		}
		
		public override void Purchase(Action successCallback, Action<string> errorCallback, Action cancelCallback)
		{
			_successCallback = successCallback;
			_errorCallback = errorCallback;
			_cancelCallback = cancelCallback;
			IAPAdapter.PurchaseStoreProduct(this.ProductId, new IAPAdapter.TransactionCompleteCallback(this.HandleTransactionSuccess), new Action<string, int>(this.HandleTransactionError), new Action(this.HandleTransactionCancelled));
		}
		
		/// <summary>
		/// The transaction is cached before the server request, so it still exists if verification
		/// does not finish. The server reply goes to the base class's OnAPIRequestSuccess or
		/// OnAPIRequestError, because this is passed as the observer.
		/// </summary>
		protected override void HandleTransactionSuccess(GooglePurchase googlePurchase)
		{
			ICachedTransaction cachedTransaction = CachedTransactionFactory.MakeCachedTransaction(googlePurchase);
			CachedTransactionManager.Instance.AddCachedTransaction(cachedTransaction);
			GooglePlayTransactionMessage message = new GooglePlayTransactionMessage(googlePurchase);
			Singleton<StormAPI>.Instance.PerformRequest(message, this);
		}
		
		protected override void HandleTransactionError(string errorMsg, int errorCode)
		{
			// Only kNullDataError starts the retry path. Other codes, including the consume error
			// 1002, go to the error callback.
			if (errorCode == IAPAdapter.kNullDataError)
			{
				RetryConsume();
			}
			else
			{
				base.HandleTransactionError(errorMsg, errorCode);
			}
		}
		
		public void RetryConsume()
		{
			Singleton<StoreProductManager>.Instance.RequestStoreProductList(HandleRetryConsumeProductListSuccess, HanldeRetryConsumeProductListError, true);
		}
		
		private void HandleRetryConsumeProductListSuccess(IStoreProduct[] storeProducts)
		{
			// A false result means there was nothing to restore for this product, and the failure
			// handler reports an error straight away without waiting for an event.
			bool success = CachedTransactionManager.Instance.RestoreCachedTransaction(this.ProductId);
			
			if (!success)
			{
				HandleRetryConsumeFailure();
				return;
			}
			
			CachedTransactionManager.TransactionRestored += HandleRetryConsumeSuccess;
			CachedTransactionManager.TransactionRestoreFailed += HandleRetryConsumeFailure;
		}
		
		private void HanldeRetryConsumeProductListError()
		{
			_errorCallback(Singleton<AppStrings>.Instance.StringForKey("IAP:CONSUME_RETRY_QUERY_INVENTORY_ERROR"));
		}
		
		private void HandleRetryConsumeSuccess(string productId, string transactionId)
		{
			// The restore events are static and shared, so events for other products are ignored
			// and the subscription stays.
			if (productId != this.ProductId)
			{
				return;
			}
			
			CachedTransactionManager.TransactionRestored -= HandleRetryConsumeSuccess;
			CachedTransactionManager.TransactionRestoreFailed -= HandleRetryConsumeFailure;
			_successCallback.Invoke();
		}

		private void HandleRetryConsumeFailure()
		{
			CachedTransactionManager.TransactionRestored -= HandleRetryConsumeSuccess;
			CachedTransactionManager.TransactionRestoreFailed -= HandleRetryConsumeFailure;
			_errorCallback(Singleton<AppStrings>.Instance.StringForKey("IAP:CONSUME_RETRY_FAIL"));
		}
	}
}
