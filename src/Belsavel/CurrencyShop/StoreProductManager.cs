/*
 * Builds the list of purchasable store products by joining the server's product list, held as game
 * context data, with product data fetched from the store through IAPAdapter. Callers ask through
 * RequestStoreProductList. Their callbacks are queued, a single store request runs at a time, and
 * FinishRequest answers every queued caller at once. A context update for this model's key forces
 * a fresh fetch. The joined list stays cached in _products for id lookups, while per-type maps
 * from the context data translate product ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Core.Protobuf;
using Belsavel.Shop;

namespace Belsavel.CurrencyShop
{
    public class StoreProductManager : GameContextModel<StoreProductListMessage, StoreProductManager>
    {
        private IStoreProduct[] _products;
        /// <summary>
        /// Callbacks waiting on the request in flight. FinishRequest swaps in fresh lists before
        /// calling them.
        /// </summary>
        private List<Action<IStoreProduct[]>> _pendingSuccessCallbacks = new List<Action<IStoreProduct[]>>();
        private List<Action> _pendingErrorCallbacks = new List<Action>();
        /// <summary>
        /// True from the store call until its reply, so later requests only queue.
        /// </summary>
        private bool _isRequesting;

        void Awake()
        {
            GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
        }

        protected override void OnDestroy()
        {
            GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
            base.OnDestroy();
        }

        public bool HasProducts()
        {
            return _products != null && _products.Length > 0;
        }

        public void RequestStoreProductList(Action<IStoreProduct[]> successCallback, Action errorCallback, bool force = false)
        {
            // Cached products answer at once unless force is set.
            if (HasProducts() && !force)
            {
                if (successCallback != null)
                {
                    successCallback(_products);
                }
                return;
            }

            if (successCallback != null)
            {
                _pendingSuccessCallbacks.Add(successCallback);
            }
            if (errorCallback != null)
            {
                _pendingErrorCallbacks.Add(errorCallback);
            }

            // The request already in flight will answer the callbacks just queued.
            if (_isRequesting)
            {
                return;
            }

            // Without server products there is nothing to ask the store for, so queued error
            // callbacks run at once.
            if (!HasData() || Data.products == null || Data.products.Length == 0)
            {
                FinishRequest(false);
                return;
            }

            string[] productIds = new string[Data.products.Length];
            for (int i = 0; i < Data.products.Length; i++)
            {
                productIds[i] = Data.products[i].productId;
            }

            _isRequesting = true;
            IAPAdapter.RequestProductData(productIds, HandleProductDataReceived);
        }

        public IStoreProduct ProductForProductId(string productId)
        {
            if (_products == null)
            {
                return null;
            }

            return Array.Find(_products, p => p.ProductId == productId);
        }

        public string BaseProductIdForTypeAndProductId(StoreProductType productType, string productId)
        {
            Dictionary<string, string> map = ProductMapForType(productType);
            string baseProductId;
            // Returns null when the type has no map, the id is absent, or the id maps to itself.
            if (map == null || !map.TryGetValue(productId, out baseProductId) || baseProductId == productId)
            {
                return null;
            }

            return baseProductId;
        }

        public bool ProductIdIncludedForTypeAndProductId(StoreProductType productType, string productId)
        {
            Dictionary<string, string> map = ProductMapForType(productType);
            // No map for the type means every product id counts as included.
            if (map == null)
            {
                return true;
            }

            return map.ContainsKey(productId);
        }

        private Dictionary<string, string> ProductMapForType(StoreProductType productType)
        {
            if (!HasData() || Data.productsByType == null)
            {
                return null;
            }

            StringToStringDictionaryMessage map;
            // The outer map is keyed by the enum's int value.
            if (!Data.productsByType.data.TryGetValue((int)productType, out map) || map == null)
            {
                return null;
            }

            return map.data;
        }

        private void HandleProductDataReceived(List<IAPProduct> iapProducts)
        {
            _isRequesting = false;
            List<IStoreProduct> products = new List<IStoreProduct>();
            if (iapProducts != null && HasData() && Data.products != null)
            {
                foreach (StoreProductMessage message in Data.products)
                {
                    // Server order is kept, and server products the store did not return are left
                    // out.
                    IAPProduct iapProduct = iapProducts.Find(p => p.productId == message.productId);
                    if (iapProduct != null)
                    {
                        products.Add(StoreProductFactory.MakeStoreProduct(message, iapProduct));
                    }
                }
            }

            // On failure _products keeps any earlier list, so cached results still answer later
            // requests.
            if (products.Count == 0)
            {
                Debug.LogWarning("StoreProductManager: the store knows none of the server's products");
                FinishRequest(false);
                return;
            }

            _products = products.ToArray();
            FinishRequest(true);
        }

        private void FinishRequest(bool success)
        {
            // Taking the lists first means a callback that requests again queues for the next
            // round instead of this one. Only one side runs: error callbacks are dropped on
            // success, and success callbacks on failure.
            List<Action<IStoreProduct[]>> successCallbacks = _pendingSuccessCallbacks;
            List<Action> errorCallbacks = _pendingErrorCallbacks;
            _pendingSuccessCallbacks = new List<Action<IStoreProduct[]>>();
            _pendingErrorCallbacks = new List<Action>();

            if (success)
            {
                foreach (Action<IStoreProduct[]> callback in successCallbacks)
                {
                    callback(_products);
                }
            }
            else
            {
                foreach (Action callback in errorCallbacks)
                {
                    callback();
                }
            }
        }

        private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
        {
            // Passing null callbacks queues nothing, so the forced fetch only refreshes the cache.
            if (updatedKeys.ContainsKey(propertyName))
            {
                RequestStoreProductList(null, null, true);
            }
        }
    }
}
