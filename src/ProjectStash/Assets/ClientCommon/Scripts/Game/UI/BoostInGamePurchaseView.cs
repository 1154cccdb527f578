/*
 * In-game purchase popup for one boost. Configure gets the boost from the controller by index,
 * moves the mini dialog to the given position, and fills in name, description, favor cost, icon
 * and the player's favor balance. The buttons forward to the controller. Once StartUpdateCoroutine
 * is called, the balance is checked every second and redrawn when it changes, so a purchase made
 * in the currency store shows up here.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;
using Belsavel.UI;
using Belsavel.Shop;

namespace Belsavel.Game.UI {
	public class BoostInGamePurchaseView : MonoBehaviour, IBoostPurchaseView {
		[HideInInspector]
		public int Index{ get; set;}

		[SerializeField]	
		private FontController _currencyAmount;
		[SerializeField]
		private FontController _boostName;
		[SerializeField]
		private FontController _boostDescription;
		[SerializeField]
		private FontController _boostCost;
		[SerializeField]
		private Image _boostIcon;
		[SerializeField]
		private GameObject _miniDialog; 

		private WaitForSeconds _waitForSeconds;
		
		/// <summary>
		/// This is the balance currently on screen; each poll compares against it so the text is
		/// rewritten only when the value has changed.
		/// </summary>
		private int _displayedFavorAmount;

		private IBoostsViewController _controller;

		public void Configure(BoostViewConfig config){
			_controller = config.controller;
			Index = config.index;

			_miniDialog.transform.position = config.position;

			IBoost boost = _controller.GetBoost(Index);
			
			_displayedFavorAmount = Singleton<UserInfo>.Instance.FavorAmount;

			_currencyAmount.text = _displayedFavorAmount.ToString();

			_boostName.text = boost.Item.baseItem.name;
			_boostDescription.text = boost.Item.description;
			_boostCost.text = boost.Item.favorCost.ToString();

			_boostIcon.AsyncLoadSprite(boost.BoostIconName());
		}

		public void CurrencyButtonPressed(){
			_controller.ShowCurrencyStore();
		}
		
		public void PurchaseButtonPressed(){
			_controller.PurchaseBoost(Index, 1);
		}
		
		public void StartUpdateCoroutine(){
			StartCoroutine(UpdateCurrencyAmount());
		}

		private IEnumerator UpdateCurrencyAmount(){
			_waitForSeconds = new WaitForSeconds(1.0f);
			
			// The loop never exits on its own; Unity stops it when this object is disabled or
			// destroyed with the popup.
			while(true){
				yield return _waitForSeconds;
				
				if(_displayedFavorAmount != Singleton<UserInfo>.Instance.FavorAmount){
					_displayedFavorAmount = Singleton<UserInfo>.Instance.FavorAmount;
					_currencyAmount.text = _displayedFavorAmount.ToString();
				}
			}
		}
	}
}
