/*
 * Buys and uses app items priced in favor points. The id overload resolves an item from
 * AppItemList and forwards to the message overload, which multiplies favor cost by quantity. If
 * the user can afford the total it is spent at once; otherwise a favor-package currency shop opens
 * and the spend happens only from that shop's success callback. PurchaseSuccessful is where the
 * currency is deducted, a buy change event is queued and the caller's success action runs. UseItem
 * queues a use change event without touching currency.
 */
namespace Belsavel.Game
{
    using Belsavel.Core;
	using Belsavel.Core.ChangeEvents;
	using Belsavel.Core.Cloud;
    using Belsavel.Core.Context;
	using Belsavel.Currency;
	using Belsavel.Economy;
	using Belsavel.Items;
	using Belsavel.Game.ChangeEvents;
    using Belsavel.Shop;
    using Belsavel.UI;
	
    using System;

    public class ItemManager
    {
        public static void BuyItem(int itemId, int quantity, Action postPurchaseSuccessAction = null,
                                   Action postPurchaseErrorAction = null,
                                   Action postPurchaseCancelAction = null)
        {
            // A null result from LoadById is passed on, and the other overload then returns
            // without running any callback.
            AppItemMessage item = AppItemList.Instance.LoadById(itemId);
            BuyItem(item, quantity, postPurchaseSuccessAction, postPurchaseErrorAction, postPurchaseCancelAction);
        }
        
        public static void BuyItem(AppItemMessage item, int quantity, Action postPurchaseSuccessAction = null,
                                   Action postPurchaseErrorAction = null,
                                   Action postPurchaseCancelAction = null)
        {
            if (item == null)
            {
                return;
            }

            // Example: favorCost 25 with quantity 3 gives totalCost 75 favor points.
            int totalCost = item.favorCost*quantity;
            if (!CurrencyManager.Instance.CheckIfUserCanAfford(totalCost, CurrencyManager.CurrencyType.FAVORPOINTS))
            {
                CurrencyShopViewController controller = new CurrencyShopViewController();
                controller.dialogPrefabName = "CurrencyShopDialog";
                controller.dialogLandscapePrefabName = "CurrencyShopDialogLandscape";
                controller.normalItemViewPrefabName = "CurrencyItemView";
                controller.saleItemViewPrefabName = "CurrencySaleItemView";
                controller.productType = StoreProductType.FavorPackage;
                // The closure captures totalCost, item and quantity, so the spend after buying
                // currency uses the price computed here.
                controller.PostPurchaseSuccessAction = () => {
                    PurchaseSuccessful(totalCost, item.BaseItem.itemId, quantity, postPurchaseSuccessAction);
                };
                // Cancel and error go straight to the caller's actions, so nothing is spent or
                // recorded on those paths.
                controller.PostPurchaseCancelAction = postPurchaseCancelAction;
                controller.PostPurchaseErrorAction = postPurchaseErrorAction;
                CurrencyShopViewController.Present(controller, ViewPresentation.Immediate);
            }
            else
            {
                PurchaseSuccessful(totalCost, item.BaseItem.itemId, quantity, postPurchaseSuccessAction);
            }
        }
        
        /// <summary>
        /// Order is spend, then record the buy event, then notify the caller; a null success action
        /// is skipped.
        /// </summary>
        private static void PurchaseSuccessful(int totalCost, int itemId, int quantity, Action postPurchaseSuccessAction)
        {
            CurrencyManager.Instance.SpendCurrency(totalCost, CurrencyManager.CurrencyType.FAVORPOINTS);

            AppBuyItemChangeEventMessage changeEvent = new AppBuyItemChangeEventMessage();
            changeEvent.itemId = itemId;
            changeEvent.quantity = quantity;
            changeEvent.itemQuantityType = 1;
            ChangeEventController.Instance.AddChangeEvent(changeEvent);
            
            if (postPurchaseSuccessAction != null)
            {
                postPurchaseSuccessAction();    
            }
        }
    
        public static bool UseItem(AppItemMessage item, int quantity)
        {
            AppUseItemChangeEventMessage changeMessage = new AppUseItemChangeEventMessage();
            changeMessage.itemQuantityType = 1;
            changeMessage.itemId = item.baseItem.itemId;
            changeMessage.quantity = quantity;
            ChangeEventController.Instance.AddChangeEvent(changeMessage);
            // Returns true on every call once the event is queued.
            return true;
        }
    }
}
