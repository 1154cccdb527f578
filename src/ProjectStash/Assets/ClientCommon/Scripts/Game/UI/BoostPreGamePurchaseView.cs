/*
 * Pre-game purchase popup for one boost. Configure fills in name, description, favor cost and icon
 * from the controller's boost at the given index and positions the mini dialog. The purchase
 * button buys one unit through the pre-game purchase path.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;
using Belsavel.UI;
using Belsavel.Shop;

namespace Belsavel.Game.UI {
	public class BoostPreGamePurchaseView : MonoBehaviour, IBoostPurchaseView {
		[HideInInspector]
		public int Index{ get; set;}
		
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
		
		private IBoostsViewController _controller;

		public void Configure(BoostViewConfig config){
			_controller = config.controller;
			Index = config.index;
			
			_miniDialog.transform.position = config.position;

			IBoost boost = _controller.GetBoost(Index);
			
			_boostName.text = boost.Item.baseItem.name;
			_boostDescription.text = boost.Item.description;
			_boostCost.text = boost.Item.favorCost.ToString();

			_boostIcon.AsyncLoadSprite(boost.BoostIconName());
		}
		
		public void PurchaseButtonPressed(){
			_controller.PurchasePreGameBoost(Index, 1);
		}
		
		/// <summary>
		/// No balance is shown here, so there is nothing to refresh; the empty body meets the
		/// interface call the controller makes after showing the popup.
		/// </summary>
		public void StartUpdateCoroutine(){
		}
	}
}
