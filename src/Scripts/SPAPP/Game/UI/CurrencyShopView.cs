/*
 * Hosts the shop dialog's collection view and grid layout, and hands both the data source and the
 * element callbacks to CurrencyShopViewController.
 */
namespace Belsavel.Game
{
	using Belsavel.CurrencyShop;
	using Belsavel.UI;
	using UnityEngine;
	using UnityEngine.UI;

    public class CurrencyShopView : MonoBehaviour, Belsavel.Core.IConfigurable<CurrencyShopViewController>
    {
	    [SerializeField]
	    CollectionView _collectionView = default(CollectionView);
	    
	    [SerializeField]
	    GridLayoutGroup _layout = default(GridLayoutGroup);
	    
	    public GridLayoutGroup Layout { get { return _layout; } }

	    CurrencyShopViewController _controller;

	    /// <summary>
	    /// Configure must run before Start, because Start uses the controller to request the
	    /// product list, which ends in Refresh.
	    /// </summary>
	    void Start()
	    {
	    	_controller.PresentCurrencyItems();
	    }

	    public void Configure(CurrencyShopViewController inputController)
        {
            _controller = inputController;

	        _collectionView.ElementCallbackSubscriber = _controller;
	        _collectionView.DataProvider = _controller;
        }

	    public void Refresh()
	    {
	    	_collectionView.ReloadData();
	    }

        /// <summary>
        /// Forwards to the controller, which hides the dialog and runs its cancel action.
        /// </summary>
        public void CancelPurchase()
        {
            _controller.CancelPurchase();
        }
    }
}
