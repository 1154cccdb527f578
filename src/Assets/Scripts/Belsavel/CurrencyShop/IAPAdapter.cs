/*
 * Static bridge between store products and the Google in-app billing plugin. On first use, the
 * static constructor strips the PEM header, footer and all whitespace from the Android public key,
 * starts billing with it and subscribes to the plugin's purchase events. Only one set of callbacks
 * is held at a time. PurchaseStoreProduct replaces them, and the event handlers route plugin
 * results to whichever set was stored last.
 */
#pragma warning disable 108, 114, 219
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Belsavel.Core;
using Belsavel.CurrencyShop;
using Belsavel.Shop;
namespace Belsavel.CurrencyShop
{
	public static class IAPAdapter
	{
		public delegate void TransactionCompleteCallback(GooglePurchase googlePurchase);
		public const int kNullDataError = -1002;
		public const int kUserCancelledPurchase = -1005;
		public const int kPurchaseTransactionError = 1001;
		public const int kPurchaseConsumeError = 1002;
		public const int kQueryInventoryError = 1003;
		public const int kPurchaseConsumeRetryError = 1004;
		private static TransactionCompleteCallback _purchaseSuccessCallback;
		private static Action<string, int> _purchaseErrorCallback;
		private static Action _cancelCallback;
		/// <summary>
		/// The callbacks start as no-ops, so an event that arrives before any purchase does nothing
		/// instead of hitting a null delegate.
		/// </summary>
		static IAPAdapter()
		{
			_purchaseSuccessCallback = delegate( GooglePurchase a )
			{
			}
			;
			_purchaseErrorCallback = delegate(string arg1, int arg2)
			{
			}
			;
			_cancelCallback = delegate()
			{
			}
			;
			string strippedAndroidPublicKey = Singleton<Belsavel.Core.AppConstants.SharedConstants>.Instance.AndroidPublicKey;
			strippedAndroidPublicKey = Regex.Replace(strippedAndroidPublicKey, "(-+BEGIN PUBLIC KEY-+)", string.Empty);
			strippedAndroidPublicKey = Regex.Replace(strippedAndroidPublicKey, "(-+END PUBLIC KEY-+)", string.Empty);
			// Removes line breaks and every other whitespace character, so the key is a single
			// unbroken base64 string.
			strippedAndroidPublicKey = Regex.Replace(strippedAndroidPublicKey, "\\r\\n?|\\n|\\s", string.Empty);
			GoogleIAB.init(strippedAndroidPublicKey);
			GoogleIABManager.purchaseSucceededEvent += HandlePurchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent += HandlePurchaseFailedEvent;
			GoogleIABManager.consumePurchaseFailedEvent += HandleConsumePurchaseFailedEvent;
		}

		private static void HandlePurchaseSucceededEvent(GooglePurchase storePurchase)
		{
			_purchaseSuccessCallback(storePurchase);
		}
		
		private static void HandlePurchaseFailedEvent(string error, int errorCode)
		{
			// A user cancel goes only to the cancel callback; every other code goes to the error
			// callback.
			if (errorCode == IAPAdapter.kUserCancelledPurchase)
			{
				_cancelCallback();
			}
			else
			{
				_purchaseErrorCallback(error, errorCode);
			}
		}
		
		private static void HandleConsumePurchaseFailedEvent(string error)
		{
			// Consume failures carry no code from the plugin, so they are reported with 1002,
			// which is kPurchaseConsumeError and not kNullDataError (-1002).
			_purchaseErrorCallback(error, 1002);
		}

		public static void RequestProductData(string[] productIdentifiers, Action<List<IAPProduct>> completionHandler)
		{
			Belsavel.Shop.Internal.IAP.requestProductData(productIdentifiers, productIdentifiers, completionHandler);
		}
		
		/// <summary>
		/// Results come back through the plugin events and not through a direct callback, which is
		/// why null is passed and the handlers are stored first.
		/// </summary>
		public static void PurchaseStoreProduct(string productId, TransactionCompleteCallback successCallback, Action<string, int> errorCallback, Action cancelCallback)
		{
			_purchaseSuccessCallback = successCallback;
			_purchaseErrorCallback = errorCallback;
			_cancelCallback = cancelCallback;
			Belsavel.Shop.Internal.IAP.purchaseConsumableProduct(productId, (Action<bool, string>)null);
		}
	}
}
