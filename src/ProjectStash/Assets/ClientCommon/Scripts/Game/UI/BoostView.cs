/*
 * One button in the boost bar. Index -1 marks an empty slot, which Start locks and shows with a
 * lock icon. Configure runs at setup and after every boost change: it shows the owned quantity
 * with owned or buy button art. When a different boost is selected, it disables this button and
 * shows the greyed icon. A press sends the index to the controller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;
using Belsavel.UI;

namespace Belsavel.Game.UI {
	public class PuzzleBoostView : MonoBehaviour, IBoostView {
		[HideInInspector]
		public int Index{get;set;}
		
		[SerializeField]
		private Button _boostButton;

		[SerializeField]
		private Image _iconImage;
		[SerializeField]
		private Belsavel.UI.FontController _boostAmountLabel;

		private string _iconImageName;
		private string _iconImageDisabledName;

		private IBoostsViewController _controller;

		void Start(){
			if(Index == -1){
				_boostButton.interactable = false;
			
				_iconImage.AsyncLoadSprite("boost_lock.png");
				return;
			}

			IBoost boost = _controller.GetBoost(Index);
			_iconImageName = boost.BoostIconName();
			// The disabled icon name is derived from the normal one, for example
			// "boost_rainbow.png" becomes "boost_rainbow_disabled.png".
			_iconImageDisabledName =  _iconImageName.Replace(".png", "_disabled.png");

			_iconImage.AsyncLoadSprite(_iconImageName);
		}

		public void Configure(IBoostsViewController controller){
			_controller = controller;

			int quantity = _controller.GetBoostAmountForBoost(Index);
			if(quantity > 0){
				_boostAmountLabel.text = string.Format("x{0}", quantity); 

				_boostButton.AsyncLoadSprites("button_boost_owned_up.png", "button_boost_owned_down.png", "button_boost_locked.png");
			}
			else{
				_boostAmountLabel.text = string.Empty;
				_boostButton.AsyncLoadSprites("button_boost_buy_up.png", "button_boost_buy_down.png", "button_boost_locked.png");
			}

			// Locked slots keep the lock state set in Start and skip selection handling.
			if(Index == -1){
				return;
			}

			int selectedIndex = _controller.GetCurrentlySelectedBoostIndex();
			// -1 means nothing is selected, so every real slot stays enabled; only a different
			// selected slot greys this one out and hides its count.
			if(selectedIndex != -1 && selectedIndex != Index){
				_boostButton.interactable = false;

				_iconImage.AsyncLoadSprite(_iconImageDisabledName);
				_boostAmountLabel.text = string.Empty;
			}
			else{
				_boostButton.interactable = true;

				_iconImage.AsyncLoadSprite(_iconImageName);
			}
		}

		public void BoostPressed(){
			_controller.BoostSelected(Index);
		}
	}
}
