/*
 * Drives the quest slider. Configure hands the controller to the collection view as both its data
 * provider and its element callback target, then reloads the view. The slide button toggles
 * between playing the open tween forward and in reverse.
 */
using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;
using UnityEngine.UI;

namespace Belsavel.Game.UI
{		
	public class QuestsSliderView : MonoBehaviour, IConfigurable<QuestsSliderViewController>
	{	
		[SerializeField]
		private TweenController	    	_tweenController;
		[SerializeField]
		private CollectionView          _collectionView;
		[SerializeField]
		private GridLayoutGroup			_layout;
		
		private QuestsSliderViewController	_controller;
		private bool						_sliderOpen = false;

		public GridLayoutGroup Layout
		{
			get 
			{
				return _layout;
			}
		}

		public void Configure(QuestsSliderViewController inputController)
		{
			_controller = inputController;
			if (_collectionView != null && _controller != null)
			{
				_collectionView.ElementCallbackSubscriber = _controller;
				_collectionView.DataProvider = _controller;
				_collectionView.ReloadData();
			}
		}
		
		public void SlideButtonPressed()
		{
			if (_sliderOpen)
			{
				_tweenController.PlayOneShotReverse();
			}
			else
			{
				_tweenController.PlayOneShot();
			}
			// The flag flips on every press, so presses alternate between opening and closing,
			// starting from closed.
			_sliderOpen = !_sliderOpen;
		}
	}	
}
