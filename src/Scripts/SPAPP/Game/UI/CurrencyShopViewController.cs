/*
 * Runs the currency shop dialog from presentation to dismissal. Present queues ShowView only when
 * the store has products; otherwise it shows a failure message. ShowView creates the dialog for
 * the current orientation and wires its CurrencyShopView and view events to this object. The
 * view's Start then calls PresentCurrencyItems, which fetches, filters and sorts products and
 * reloads the collection view, and the collection view calls back into the provider methods for
 * each element. Every purchase outcome hides the dialog, and a rotation makes the dismissal
 * present the shop again.
 */
namespace Belsavel.Game
{
    using Belsavel.CurrencyShop;
    using Belsavel.Core;
    using System.Collections.Generic;
    using Belsavel.UI;
    using Belsavel.Game.UI;
    using Belsavel.Shop;
    using SUI = Belsavel.UI;

    public class CurrencyShopViewController : ICollectionElementDataProvider<ICurrencyShopItem>, ICollectionElementCallbackSubscriber, SUI.ICollectionViewDataProvider, IViewEventSubscriber, IViewHideBeginSubscriber, IViewDismissSubscriber
    {
        /// <summary>
        /// Only FavorPackage is handled by the filter and the item factory below; any other value
        /// yields null items.
        /// </summary>
        public StoreProductType productType = StoreProductType.FavorPackage;

        public string dialogPrefabName;
        public string dialogLandscapePrefabName;

        public string normalItemViewPrefabName;
        public string saleItemViewPrefabName;
        
        List<ICurrencyShopItem> _items = new List<ICurrencyShopItem>();

        public System.Action PostPurchaseSuccessAction = () => { };
        public System.Action PostPurchaseCancelAction  = () => { };
        public System.Action PostPurchaseErrorAction   = () => { };

        Dialog _dialog;
        CurrencyShopView _shopView;
        /// <summary>
        /// Set when the device rotates while the dialog is up; OnViewDismiss reads it to present
        /// the shop again and then clears it.
        /// </summary>
        bool _isRotating = false;

        public static void Present(CurrencyShopViewController controller, SUI.ViewPresentation type)
        {
            if (StoreProductManager.Instance.HasProducts())
            {
                ViewPresentationManager.Instance.Push(controller.ShowView, type);
            }
            else
            {
                // With no products loaded the shop is not shown at all; the error action is handed
                // to the message view as its last callback.
                var messageVC = new SUI.MessageViewController(AppStrings.Instance.StringForKey("DIALOG:HEADER_FAILURE"), AppStrings.Instance.StringForKey("IAP:LOAD_PRODUCT_FAILURE"), "MessageDialog", null, null, () => {
                    if(controller.PostPurchaseErrorAction != null) controller.PostPurchaseErrorAction();
                });
                SUI.MessageViewController.Present(messageVC, type);
            }
        }

        void ShowView()
        {
            SUI.Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
            
            // The prefab is picked once, at creation, so after a rotation a new dialog is needed,
            // which is what the dismiss-and-present cycle driven by _isRotating provides.
            var prefab = !DeviceUtils.IsGamePortraitOrientation() ? dialogLandscapePrefabName : dialogPrefabName;
            ViewManagerExtensions.Create(ViewManagerRegistry.MainViewManager, prefab, (Dialog dialog) => { 
                
                _dialog = dialog;
                // Gameplay is paused only while a game is active.
                if(ApplicationController.Instance.IsGameActive())
                {
                    AppGameController.Instance.SetPaused(true);
                }

                _shopView = dialog.gameObject.GetComponent<CurrencyShopView>();
                // Configure must come before Show so that the view's Start finds its controller
                // and the collection view has its data provider.
                _shopView.Configure(this);
                dialog.SubscribeToViewEvents(this);
                dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
                AddListeners();
                _dialog.Show();
            });
        }

        void AddListeners()
        {
            DeviceOrientationEventManager.Instance.DeviceOrientationChanged += OnDeviceOrientationChanged;
        }

        void RemoveListeners()
        {
            DeviceOrientationEventManager.Instance.DeviceOrientationChanged -= OnDeviceOrientationChanged;
        }

        void OnDeviceOrientationChanged()
        {
            if (_dialog != null)
            {
                _dialog.GetOrAddComponent<DialogHideWithoutAnimation>();
            }
            // This flag makes OnViewDismiss present a fresh dialog, which picks the prefab for the
            // new orientation.
            _isRotating = true;
        }

        #region ICollectionViewDataProvider
        public int GetElementsCount()
        {
            return _items.Count;
        }

        /// <summary>
        /// A discounted item with a base product gets the sale prefab. An out-of-range index gives
        /// null data and falls back to the normal prefab.
        /// </summary>
        public string GetElementName(int index)
        {
            var prefabName = normalItemViewPrefabName;
            var itemData = GetElementData(index);

            if(itemData != null)
            {
                if(itemData.Discount > 0 && BaseItem(itemData) != null)
                {
                    prefabName = saleItemViewPrefabName;
                }
            }
                
            return prefabName;
        }

        public string GetStandinName(int index)
        {
            return "----------";   
        }

        public SUI.Size GetElementSize(int index)
        {
            // Every element uses the grid's cell size as both its size and its minimum size, with
            // no flexible growth; _shopView must already be set by ShowView.
            var size = _shopView.Layout.cellSize;
            return new SUI.Size(size.x, _shopView.Layout.cellSize.y);
        }

        public SUI.Size GetElementMinSize(int index)
        {
            var size = _shopView.Layout.cellSize;
            return new SUI.Size(size.x, _shopView.Layout.cellSize.y);
        }

        public int GetElementFlexibleWidth(int index)
        {
            return 0;
        }

        public int GetElementFlexibleHeight(int index)
        {
            return 0;
        }

        /// <summary>
        /// Builds a new item controller for each element. The base product is wrapped as its own
        /// shop item so the view can show its price as the original price. A missing image falls
        /// back to a default package icon, and the outcome hooks point here, so any purchase closes
        /// the shop.
        /// </summary>
        public void OnSetupElement(SUI.ICollectionViewElement element)
        {
            var currencyItemView = element as CurrencyItemView;
            if(currencyItemView == null) return;

            var item = GetElementData(currencyItemView.Index);
            if(item == null) return;

            ICurrencyShopItem baseItem = null;
            var baseProduct = BaseItem(item);
            if (baseProduct != null)
            {
                baseItem = MakeCurrencyShopItemForProduct(baseProduct);
            }

            string imageFileName = "icon_store_package_1.png";
            if (!string.IsNullOrEmpty(item.Image))
            {
                imageFileName = item.Image;
            }

            var controller = new CurrencyItemViewController {
                item = item,
                baseItem = baseItem,
                imageName = imageFileName,
                PostPurchaseSuccessAction = OnPurchaseSuccess,
                PostPurchaseCancelAction = OnPurchaseCancel,
                PostPurchaseErrorAction = OnPurchaseError
            };
            currencyItemView.Configure(controller);
        }

        public void OnCleanupElement(SUI.ICollectionViewElement element)
        {

        }
        #endregion

        #region ICollectionElementDataProvider<ICurrencyShopItem>
        /// <summary>
        /// An index past the end returns null, which callers treat as no item; a negative index
        /// still throws from List.
        /// </summary>
        public ICurrencyShopItem GetElementData(int index)
        {
            if (index >= _items.Count)
            {
                return null;
            }
            return _items[index];
        }
        #endregion

        /// <summary>
        /// Returns null when the store manager reports no base product id, so the item has no
        /// original price to show.
        /// </summary>
        IStoreProduct BaseItem(ICurrencyShopItem item)
        {
            var basePid = StoreProductManager.Instance.BaseProductIdForTypeAndProductId(item.ProductType, item.ProductId);
            if (!string.IsNullOrEmpty(basePid))
            {
                return StoreProductManager.Instance.ProductForProductId(basePid);
            }

            return null;
        }

        public void PresentCurrencyItems()
        {
            // On success the new list replaces _items and the view reloads. On failure _items is
            // left as it was, only the error action runs and the dialog stays open.
            StoreProductManager.Instance.RequestStoreProductList(productList => {
                _items = MakeCurrencyShopItemList(productList);
                _shopView.Refresh();
            },    
	        () => {
                if(PostPurchaseErrorAction != null) PostPurchaseErrorAction();
            });
        }
        
        List<ICurrencyShopItem> MakeCurrencyShopItemList(IStoreProduct[] storeProductList)
        {
            var items = new List<ICurrencyShopItem>();
            foreach (var iproduct in storeProductList)
            {
                var product = (StoreProduct)iproduct;
                // Products not included for this shop's type are skipped; for FavorPackage,
                // products whose IsFavorPackage is false are skipped as well.
                if (!StoreProductManager.Instance.ProductIdIncludedForTypeAndProductId(productType, product.ProductId))
                {
                    continue;
                }

                switch(productType)
                {
                    case StoreProductType.FavorPackage:
                    {
                        if (product.IsFavorPackage == false)
                        {
                            continue;
                        }
                        break;
                    }
                }
                items.Add(MakeCurrencyShopItemForProduct(product));
            }

            // Items are sorted by ascending price, so prices 4.99, 0.99 and 9.99 are listed as
            // 0.99, 4.99, 9.99; List.Sort is unstable, so equal prices may swap.
            items.Sort((itemA, itemB) =>
            {
                return itemA.Price.CompareTo(itemB.Price);
            });

            return items;
        }

        /// <summary>
        /// Only FavorPackage produces an item; other types return null, and OnSetupElement skips
        /// null items.
        /// </summary>
        ICurrencyShopItem MakeCurrencyShopItemForProduct(IStoreProduct storeProduct)
        {
            switch(productType)
            {
                case StoreProductType.FavorPackage:
                {
                    return new FavorPackage(storeProduct);
                }
                default:
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Every outcome hides the whole shop dialog before running the caller's action, so _dialog
        /// must already be set by ShowView.
        /// </summary>
        public void OnPurchaseSuccess()
        {
            _dialog.Hide();
            if(PostPurchaseSuccessAction != null) PostPurchaseSuccessAction();
        }

        public void OnPurchaseCancel()
        {
            _dialog.Hide();
            if(PostPurchaseCancelAction != null) PostPurchaseCancelAction();
        }

        public void OnPurchaseError()
        {
            _dialog.Hide();
            if(PostPurchaseErrorAction != null) PostPurchaseErrorAction();
        }

        public void CancelPurchase()
        {
            _dialog.Hide();
            if(PostPurchaseCancelAction != null) PostPurchaseCancelAction();
        }
        
        #region IViewEventSubscriber
        /// <summary>
        /// Unhooks rotation as soon as hiding starts, so a rotation during the hide does not set
        /// _isRotating.
        /// </summary>
        public void OnViewHideBegin(UnityEngine.GameObject view)
        {
            RemoveListeners();
        }

        /// <summary>
        /// Unsubscribes and drops ShowView from the presentation queue. If a rotation was seen, it
        /// presents this same controller again immediately, which builds a new dialog for the
        /// current orientation.
        /// </summary>
        public void OnViewDismiss(UnityEngine.GameObject view)
        {
	        _dialog.UnsubscribeToViewEvents(this);
            if (ViewPresentationManager.Instance != null)
            {
                ViewPresentationManager.Instance.Remove(ShowView);
            }
            if (_isRotating)
            {
                Present(this, SUI.ViewPresentation.Immediate);
                _isRotating = false;
            }
        }
        #endregion
    }
}
