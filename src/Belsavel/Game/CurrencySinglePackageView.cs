/*
 * Fills the single-package dialog from its controller and shows a spinner until the package is
 * known. The controller's ShowView calls Configure. While the view is enabled, Configure also runs
 * again each time the static OnPackageRetrievedSuccess event fires, so a package fetched later
 * replaces the spinner. Its buttons forward purchase and cancel to the controller.
 */
using UnityEngine;
using Belsavel.Currency;
using Belsavel.CurrencyShop;
using Belsavel.UI;
using Belsavel.Core;

namespace Belsavel.Game
{
    public class CurrencySinglePackageView : MonoBehaviour, IConfigurable<CurrencySinglePackageController>
    {
        [SerializeField]
        private FontController _currencyAmount;
        [SerializeField]
        private FontController _currentPrice;
        [SerializeField]
        private FontController _basePrice;
        [SerializeField]
        private GameObject[]   _objectsToHideWhenLoading;
        [SerializeField]
        private GameObject     _spinner;
        
        private CurrencySinglePackageController _controller;

        private void OnEnable()
        {
            // Subscribing on enable and unsubscribing on disable keeps a disabled view from being
            // refreshed.
            CurrencySinglePackageController.OnPackageRetrievedSuccess += ControllerReady;
        }

        private void OnDisable()
        {
            CurrencySinglePackageController.OnPackageRetrievedSuccess -= ControllerReady;
        }

        public void Configure( CurrencySinglePackageController inputController )
        {
            _controller = inputController;

            if( _controller.IsReady() == true )
            {
                // The price text is the localized buy label followed by the package price.
                _currentPrice.text      = string.Format( "{0} {1}", AppStrings.Instance.StringForKey( "BOOSTS:BUTTON:BUY" ), _controller.GetFormattedPriceString() );
                _currencyAmount.text    = _controller.GetFormattedAmountString();

                // The base price field is optional on the prefab.
                if( _basePrice != null )
                {
                    _basePrice.text         = _controller.GetFormattedBasePriceString();
                }
            }

            // When ready, the loading items are shown and the spinner is hidden; otherwise the
            // reverse. Null entries in the array are skipped.
            SetVisibilityOfItemsWhileLoading( _controller.IsReady() );
        }

        private void ControllerReady()
        {
            Configure( _controller );
        }

        private void SetVisibilityOfItemsWhileLoading( bool visible )
        {
            for( int i = 0; i < _objectsToHideWhenLoading.Length; ++i )
            {
                if( _objectsToHideWhenLoading[ i ] != null )
                {
                    _objectsToHideWhenLoading[ i ].SetActive( visible );
                }
            }

            _spinner.SetActive( !visible );
        }

        public void ConfirmPurchase()
        {
            _controller.PurchaseCurrencyItem();
        }

        public void CancelPurchase()
        {
            _controller.CancelPurchase();
        }
    }
}
