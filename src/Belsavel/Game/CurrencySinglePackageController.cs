/*
 * Shows a dialog offering one favor-point package and runs its purchase. One constructor asks the
 * store for its product list and picks the product that best covers a required amount. The other
 * takes a known package and looks up its base-priced counterpart. Either way the static
 * OnPackageRetrievedSuccess event tells subscribed views to refresh, and IsReady stays false until
 * a package is set. Present queues ShowView, which builds the dialog from prefabName, pauses the
 * game if needed and hands this controller to the view; purchase outcomes hide the dialog and run
 * the matching action, and OnViewDismiss undoes the pause.
 */
using System;
using UnityEngine;
using Belsavel.CurrencyShop;
using Belsavel.UI;
using Belsavel.Currency;
using Belsavel.Core;
using Belsavel.FFW;
using Belsavel.Shop;

namespace Belsavel.Game
{
    public class CurrencySinglePackageController : IViewEventSubscriber, IViewShowEndSubscriber, IViewDismissSubscriber
    {
        // Hides this dialog if POST_PURCHASE_ERROR_ACTION occurs from IAP failure
        private Dialog         _dialog;
        /// <summary>
        /// Set by both constructors, but in the required-amount constructor it is assigned only
        /// when the product list arrives, so it is null until then.
        /// </summary>
        private FavorPackage   _package;
        /// <summary>
        /// Set only by the package constructor, and only when a base product id exists; it feeds
        /// GetFormattedBasePriceString.
        /// </summary>
        private FavorPackage   _basePackage;
        /// <summary>
        /// Set when the product list request fails; it makes ShowView and OnViewShowEnd hide the
        /// dialog instead of leaving it open.
        /// </summary>
        private bool           _iapRequestFailed;
        /// <summary>
        /// True only when this controller paused the game, so OnViewDismiss never lifts a pause it
        /// did not start.
        /// </summary>
        private bool           _setGamePaused;

        /// <summary>
        /// Both constructors start each action as an empty lambda so it can be invoked without a
        /// null check; extra handlers are combined with +=.
        /// </summary>
        public  Action         PostPurchaseSuccessAction;
        public  Action         PostPurchaseCancelAction;
        public  Action         PostPurchaseErrorAction;
        public  string         prefabName;

        /// <summary>
        /// Static, so every subscribed view reacts whenever any controller gets its package.
        /// </summary>
        public static event     OnPackageRetrieved OnPackageRetrievedSuccess = () => {};

        public CurrencySinglePackageController( int requiredAmount, Action PostPurchaseSuccessAction_, Action PostPurchaseCancelAction_, Action PostPurchaseErrorAction_ )
        {
            PostPurchaseSuccessAction   = () => {};
            PostPurchaseCancelAction    = () => {};
            PostPurchaseErrorAction     = () => {};

            if( PostPurchaseSuccessAction_ != null )
                PostPurchaseSuccessAction += PostPurchaseSuccessAction_;

            if( PostPurchaseCancelAction_ != null )
                PostPurchaseCancelAction += PostPurchaseCancelAction_;

            if( PostPurchaseErrorAction_ != null )
                PostPurchaseErrorAction += PostPurchaseErrorAction_;

            _package = null;
           
            // The list arrives in a callback, so the constructor returns before _package is set,
            // and the shortfall is measured against the balance at callback time.
            StoreProductManager.Instance.RequestStoreProductList( ( IStoreProduct[] productList ) =>
            {
                int smallestDiff = int.MaxValue;
                IStoreProduct closestProduct = null;
                int currentAmount = CurrencyManager.Instance.CurrencyAmount( CurrencyManager.CurrencyType.FAVORPOINTS );
                // When the balance already covers requiredAmount this is zero or negative, so
                // every product qualifies and the smallest amount wins.
                int correctedAmount = ( requiredAmount - currentAmount );

                for( int i = 0; i < productList.Length; i++ )
                {
                    IStoreProduct product = productList[ i ];
                    int diff = ( ( product.Amount ) - correctedAmount );

                    // The first product is taken unconditionally; a later one replaces it only if
                    // it covers the shortfall with less excess, or if the current pick falls
                    // short. E.g. shortfall 100 and amounts 50, 150, 110: 50 is taken (diff -50),
                    // then 150 (diff 50), then 110 (diff 10). If no product covers the shortfall,
                    // the first one stays.
                    if( closestProduct == null || ( diff >= 0 && ( diff < smallestDiff || smallestDiff < 0 ) ) )
                    {
                        smallestDiff    = diff;
                        closestProduct  = product;
                    }
                }

                _package = new FavorPackage( closestProduct );

                if( OnPackageRetrievedSuccess != null )
                    OnPackageRetrievedSuccess();

            }, () =>
            {
                // Set before the message appears so that a dialog created earlier or later hides
                // itself.
                _iapRequestFailed = true;

                // Captures the error action as it stands now; it runs from the same constructor
                // slot the purchase callbacks use for their on-dismiss actions.
                Action postPurchaseError = PostPurchaseErrorAction;
                MessageViewController messageController = new MessageViewController( AppStrings.Instance.StringForKey( "DIALOG:HEADER_FAILURE" ), AppStrings.Instance.StringForKey( "IAP:LOAD_PRODUCT_FAILURE" ), "MessageDialog", null, null, postPurchaseError );

                MessageViewController.Present(messageController);
            }, false );
        }

        public CurrencySinglePackageController( FavorPackage package )
        {
            PostPurchaseSuccessAction   = () => {};
            PostPurchaseCancelAction    = () => {};
            PostPurchaseErrorAction     = () => {};

            _package = package;

            // A null or empty base product id means there is no base price to show.
            string baseProductId = StoreProductManager.Instance.BaseProductIdForTypeAndProductId( StoreProductType.FavorPackage, _package.ProductId );

            if( String.IsNullOrEmpty( baseProductId ) == false )
            {
                IStoreProduct baseProduct    = StoreProductManager.Instance.ProductForProductId( baseProductId );
                _basePackage                 = new FavorPackage( baseProduct );
            }

            // Raised synchronously, before any view is configured with this controller, so only
            // views already subscribed react.
            if( OnPackageRetrievedSuccess != null )
                OnPackageRetrievedSuccess();
        }

        void IViewShowEndSubscriber.OnViewShowEnd( GameObject view )
        {
            // Covers a failure that arrives after ShowView's creation callback has already shown
            // the dialog.
            if( _iapRequestFailed == true && _dialog != null )
            {
                _dialog.Hide();
            }
        }

        public static void Present( CurrencySinglePackageController controller, ViewPresentation presentationType )
        {
            // Queues ShowView rather than showing now; OnViewDismiss removes the same delegate
            // from the manager.
            ViewPresentationManager.Instance.Push( controller.ShowView, presentationType );
        }

        private void ShowView()
        {
            Belsavel.UI.Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
            // prefabName must be set before Present. The dialog arrives in a callback and is
            // stored for the Hide calls made by the purchase callbacks.
            ViewManagerRegistry.MainViewManager.Create<Dialog>( prefabName, (dialog) =>
            {
                _dialog = dialog;

                // The product list already failed, so the dialog is closed without configuring the
                // view.
                if( _iapRequestFailed == true )
                {
                    _dialog.Hide();
                    return;
                }

                if( ApplicationController.Instance.IsGameActive() == true )
                {
                    _setGamePaused = true;
                    AppGameController.Instance.SetPaused( true );
                }

                CurrencySinglePackageView view = dialog.gameObject.GetComponent<CurrencySinglePackageView>();
                view.Configure( this );

                // Registers this controller so the dialog calls OnViewShowEnd and OnViewDismiss.
                dialog.SubscribeToViewEvents( this );

                dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                dialog.GetOrAddComponent<SnapshotRemovalBehavior>();

                dialog.Show();
            } );
        }

        public bool IsReady()
        {
            return _package != null;
        }

        public string GetFormattedAmountString()
        {
            // n0 adds group separators and drops decimals in the current culture, e.g. 1500
            // becomes 1,500 in English.
            if( IsReady() == true )
                return string.Format( "{0:n0}", _package.RewardAmount );

            return string.Empty;
        }

        public string GetFormattedPriceString()
        {
            if( IsReady() == true )
                return _package.PriceString;

            return string.Empty;
        }

        public string GetFormattedBasePriceString()
        {
            if( IsReady() == true && _basePackage != null )
                return _basePackage.PriceString;
            
            return string.Empty;
        }

        public void PurchaseCurrencyItem()
        {
            // Before the package is known there is nothing to buy, so only the error action runs
            // and no processing view appears.
            if( IsReady() == false )
            {
                PostPurchaseErrorAction();
                return;
            }

            ProcessingViewController processingView = new ProcessingViewController( "ProcessingViewDialog" );
            ProcessingViewController.Present( processingView );

            // Each of the three callbacks dismisses the processing view shown above before doing
            // anything else.
            _package.Purchase( PurchaseSuccessCallback, PurchaseErrorCallback, CancelPurchaseCallback );
        }

        public void CancelPurchase()
        {
            _dialog.Hide();

            PostPurchaseCancelAction();
        }

        private void PurchaseSuccessCallback( string successMsg )
        {
            ProcessingViewController.Dismiss();

            // Once the amount message is dismissed, the store dialog is hidden first and then the
            // success action runs.
            Action onDismissAction = () => 
            { 
                _dialog.Hide();

                PostPurchaseSuccessAction();
            };
            MessageViewController messageController = new MessageViewController( null, GetFormattedAmountString(), "GemsPurchasedDialog", null, null, onDismissAction );

            MessageViewController.Present(messageController);
        }

        private void PurchaseErrorCallback( string errorMsg )
        {
            ProcessingViewController.Dismiss();

            Action postPurchaseError = () => 
            { 
                _dialog.Hide();

                PostPurchaseErrorAction();
            };
            MessageViewController messageController = new MessageViewController( AppStrings.Instance.StringForKey( "DIALOG:HEADER_FAILURE" ), AppStrings.Instance.StringForKey( "CURRENCY_PURCHASED:FAILED" ), "MessageDialog", null, null, postPurchaseError );

            MessageViewController.Present(messageController);
        }

        private void CancelPurchaseCallback()
        {
            ProcessingViewController.Dismiss();

            _dialog.Hide();

            PostPurchaseCancelAction();
        }

        public void OnViewDismiss( GameObject view )
        {
            // Lifts only a pause this controller set, and only while the game is still active.
            if( ApplicationController.Instance.IsGameActive() == true && _setGamePaused == true )
            {
                AppGameController.Instance.SetPaused( false );
            }

            if( ViewPresentationManager.Instance != null )
            {
                ViewPresentationManager.Instance.Remove( ShowView ); // ensure this isn't prefetched or pushed
            }

            _dialog.UnsubscribeToViewEvents( this );
        }

        public delegate void OnPackageRetrieved();

    }
}
