/*
 * Static bridge over GoogleIAB for querying product data and buying consumable products, each
 * reporting through one pending callback. The static constructor subscribes to the
 * GoogleIABManager events once, and each public call stores its handler before starting the store
 * operation. A purchase runs as purchase, then consume. Its handler is called once, with true and
 * the product id after consumption, or with false and the error text if purchase or consumption
 * fails. Starting a second request before the first completes replaces the stored handler, so only
 * the latest caller is answered.
 */
using System;
using System.Collections.Generic;

namespace Belsavel.Shop.Internal
{
    public static class IAP
    {
        private static Action<List<IAPProduct>> _productDataCompletionHandler;
        private static Action<bool, string> _purchaseCompletionHandler;
        private static string _purchasingProductId;

        static IAP()
        {
            GoogleIABManager.queryInventorySucceededEvent += HandleQueryInventorySucceeded;
            GoogleIABManager.purchaseSucceededEvent += HandlePurchaseSucceeded;
            GoogleIABManager.purchaseFailedEvent += HandlePurchaseFailed;
            GoogleIABManager.consumePurchaseSucceededEvent += HandleConsumePurchaseSucceeded;
            GoogleIABManager.consumePurchaseFailedEvent += HandleConsumePurchaseFailed;
        }

        public static void requestProductData(string[] iosProductIdentifiers, string[] androidProductIdentifiers, Action<List<IAPProduct>> completionHandler)
        {
            _productDataCompletionHandler = completionHandler;
            GoogleIAB.queryInventory(androidProductIdentifiers);
        }

        public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
        {
            _purchasingProductId = productId;
            _purchaseCompletionHandler = completionHandler;
            GoogleIAB.purchaseProduct(productId);
        }

        private static void HandleQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            // The handler is cleared before it is called, so a repeated inventory event, or one
            // with no request pending, does nothing.
            Action<List<IAPProduct>> handler = _productDataCompletionHandler;
            _productDataCompletionHandler = null;
            if (handler == null)
            {
                return;
            }

            List<IAPProduct> products = new List<IAPProduct>();
            // Each sku becomes one product, in the order the query returned them.
            foreach (GoogleSkuInfo sku in skus)
            {
                IAPProduct product = new IAPProduct();
                product.productId = sku.productId;
                product.title = sku.title;
                product.price = sku.price;
                // formattedPrice receives the same price string as price.
                product.formattedPrice = sku.price;
                product.description = sku.description;
                product.currencyCode = sku.priceCurrencyCode;
                products.Add(product);
            }
            handler(products);
        }

        private static void HandlePurchaseSucceeded(GooglePurchase purchase)
        {
            // A purchase event for another product, or one arriving with no purchase in progress,
            // is dropped and leaves the pending purchase open.
            if (purchase.productId != _purchasingProductId)
            {
                return;
            }

            // Success is reported only after consumption, through HandleConsumePurchaseSucceeded.
            GoogleIAB.consumeProduct(purchase.productId);
        }

        private static void HandlePurchaseFailed(string error, int errorCode)
        {
            FinishPurchase(false, error);
        }

        /// <summary>
        /// Reports the consumed product id as the success message.
        /// </summary>
        private static void HandleConsumePurchaseSucceeded(GooglePurchase purchase)
        {
            FinishPurchase(true, purchase.productId);
        }

        private static void HandleConsumePurchaseFailed(string error)
        {
            FinishPurchase(false, error);
        }

        /// <summary>
        /// Clears the handler and product id before calling, so the handler may start a new
        /// purchase without that state being wiped afterwards; with no handler pending it does
        /// nothing more.
        /// </summary>
        private static void FinishPurchase(bool success, string message)
        {
            Action<bool, string> handler = _purchaseCompletionHandler;
            _purchaseCompletionHandler = null;
            _purchasingProductId = null;
            if (handler != null)
            {
                handler(success, message);
            }
        }
    }
}
