/*
 * Runs the row of boost buttons and their purchase popups. Present subscribes to puzzle updates
 * and creates one view per item id that maps to a boost, then pads with locked views up to the
 * slot maximum. Cleanup unsubscribes and closes the popup. Selecting a boost that is not owned, or
 * any boost outside a game, toggles a purchase popup. In a game, an owned click-and-select boost
 * is staged with BoostController for the player to apply, and every view is reconfigured. One
 * popup is tracked at a time; the game is paused while it is open and resumed on dismiss.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.UI;

using Belsavel.Game.Boosts;
using Belsavel.Game.ChangeEvents;

using Belsavel.Shop;

namespace Belsavel.Game.UI {
	public class BoostsViewController : IBoostsViewController, IViewEventSubscriber, IViewDismissSubscriber {
		public GameObject boostsHolder;
		public string boostViewPrefabName;
		public string boostPurchaseViewPrefabName;

		/// <summary>
		/// Item ids to show, read once by Present.
		/// </summary>
		[HideInInspector]
		public List<int> itemIds;

		/// <summary>
		/// When false, every selection opens the purchase popup instead of staging the boost.
		/// </summary>
		public bool IsInGame{get;set;} 

		/// <summary>
		/// Item ids that resolved to a boost, in slot order; a view's Index indexes this list.
		/// </summary>
		private List<int> _boosts = new List<int>();
		/// <summary>
		/// Slot index of the staged boost, or -1 when none is selected.
		/// </summary>
		private int _currentBoostIndex = -1;
		/// <summary>
		/// Set while the moves-left highlight should exist. It stops the highlight being created
		/// again at every update, and it tells a highlight that finishes loading too late to
		/// destroy itself.
		/// </summary>
		private bool _showingExtraMovesParticle = false;
		private List<IBoostView> _boostViews = new List<IBoostView>();
		/// <summary>
		/// The highlight object currently shown on the extra-moves boost button, if any.
		/// </summary>
		private GameObject _extraMovesParticle; 
		private IBoostPurchaseView _currentBoostPopup;

		/// <summary>
		/// True only when the app is in the Game state, the game controller is active with a
		/// puzzle, and that puzzle reports a tutorial.
		/// </summary>
		private bool IsInTutorial {
			get {
				if(!Singleton<ApplicationController>.Instance.IsCurrentState("Game")){
					return false;
				}

				if(!Singleton<AppGameController>.Instance.isActiveAndEnabled || 
				    	Singleton<AppGameController>.Instance.PuzzleGame == null){
					return false;
				}

				return Singleton<AppGameController>.Instance.PuzzleGame.InTutorial();
			}
		}

		public static void Present(BoostsViewController controller){
			AppGameController.OnGameControllerPuzzleGameUpdated += controller.OnGameUpdated;
			controller.SetupBoostViews(controller.itemIds);
		}

		public void Cleanup(){
			AppGameController.OnGameControllerPuzzleGameUpdated -= OnGameUpdated;	
			// Passing -1 closes any open popup without opening a new one.
			ShowOrHidePopup(-1);
		}

		public void OnViewDismiss(GameObject view){
			// Undoes the pause applied when the popup was shown.
			if(Singleton<ApplicationController>.Instance.IsGameActive()){
				Singleton<AppGameController>.Instance.SetPaused(false);
			}
			view.GetComponent<Popup>().UnsubscribeToViewEvents(this);
			_currentBoostPopup = null;
		}
		
		public void SetupBoostViews(List<int> itemIds){
			int index = 0;

			foreach(int itemId in itemIds){
				IBoost boost = BoostController.Instance.GetBoostForItemId(itemId);
				if(boost == null){
					continue;
				}
				
				// A per-iteration copy is needed because the load callback runs later, after index
				// has moved on.
				int capturedIndex = index;
				
				_boosts.Add(itemId);

				PrefabLoader.InstantiateOnObject(boostsHolder, boostViewPrefabName, delegate(GameObject loadedObject) {
					IBoostView boostView = loadedObject.GetComponent<IBoostView>();
					boostView.Index = capturedIndex;
					boostView.Configure(this);

					// Views are appended when their prefab finishes loading, and the other methods
					// look them up by position in this list.
					_boostViews.Add(boostView);
				});

				index++;
			}
		
			// Fills the remaining slots with locked views; for example, two resolved boosts and a
			// maximum of four give locked views at slots 2 and 3, each with Index -1.
			for(; index < Singleton<AppConstants>.Instance.BoostSlotsMaxCount; index++){
				PrefabLoader.InstantiateOnObject(boostsHolder, boostViewPrefabName, delegate(GameObject loadedObject) {
					IBoostView boostView = loadedObject.GetComponent<IBoostView>();
					boostView.Index = -1;
					boostView.Configure(this);

					_boostViews.Add(boostView);
				});
			}
		}

		public IBoost GetBoost(int index){
			// An index of -1 or one past the resolved boosts returns null.
			if(index > -1 && index < _boosts.Count){
				return BoostController.Instance.GetBoostForItemId(_boosts[index]);
			}

			return null;
		}

		public void OnGameUpdated(){
			AppGameController gameController =  Singleton<AppGameController>.Instance;
			
			int movesLeft = gameController.MovesLeft();
			
			// The highlight appears only on reaching exactly 5 moves. For example, 6 moves clears
			// it, 5 shows it once, 4 to 1 leave it as it is, and 0 or leaving play clears it.
			if(movesLeft > 5 || movesLeft == 0 || !gameController.IsPlaying()){
				_showingExtraMovesParticle = false;
				
				if(_extraMovesParticle != null){
					GameObject.Destroy(_extraMovesParticle);
				}
			} 
			else if(movesLeft == 5 && !_showingExtraMovesParticle){
				_showingExtraMovesParticle = true;
				
				// Only the first extra-moves boost that has a view is highlighted, because the
				// loop breaks after it.
				for(int i = 0; i < _boosts.Count; i++){
					IBoost boost = GetBoost(i);
					if(boost == null){
						continue;
					}
					
					if(boost.Item.bonusType != BonusType.BonusTypeExtraMoves){
						continue;
					}
					
					if(i >= _boostViews.Count){
						continue;
					}
					
					MonoBehaviour boostView = (MonoBehaviour)_boostViews[i];
					
					if(boostView != null){
						PrefabLoader.InstantiateOnObject(boostView.gameObject, AssetRegistry.Instance.GetAssetName("BOOST_EXTRA_MOVES_HIGHLIGHT"), delegate(GameObject loadedObject) {
							// If the highlight was cancelled while it was loading, the new object
							// is discarded.
							if(!_showingExtraMovesParticle){
								GameObject.Destroy(loadedObject);
								return;
							}
							
							_extraMovesParticle = loadedObject;
						});
					}
					
					break;
				}
			}
		}

		public void OnBoostsUpdatedCallback(){
			// Clears the selection and any popup, then redraws every view so counts and enabled
			// states match BoostController.
			_currentBoostIndex = -1;
			ShowOrHidePopup(-1);
			
			foreach(var boostView in _boostViews){
				boostView.Configure(this);
			}
		}
		
		public int GetCurrentlySelectedBoostIndex(){
			return _currentBoostIndex;
		}
		
		public void ShowCurrencyStore(){
			var currencyShopController = new CurrencyShopViewController();
			
			currencyShopController.dialogPrefabName = "CurrencyShopDialog";
			currencyShopController.dialogLandscapePrefabName = "CurrencyShopDialogLandscape";
			currencyShopController.normalItemViewPrefabName = "CurrencyItemView";
			currencyShopController.saleItemViewPrefabName = "CurrencySaleItemView";
			currencyShopController.productType = StoreProductType.FavorPackage;
			
			CurrencyShopViewController.Present(currencyShopController, ViewPresentation.Immediate);
		}

		public void PurchaseBoost(int index, int quantity){
			IBoost boost = GetBoost(index);

			// On success the popup closes, and a click-and-select boost is selected after 0.1
			// seconds so the player can use it at once.
			BoostController.Instance.PurchaseBoost(boost, quantity, delegate() {
				MonoBehaviour popupLoadedObject = _currentBoostPopup as MonoBehaviour;
				if(popupLoadedObject != null){
					popupLoadedObject.GetComponent<Popup>().Hide();
				}
				if(boost.GetUseMethod() == UseMethod.UseMethodClickAndSelectToUse){
					CoroutineHelper.StartCoroutine(SelectBoostAfterDelay(index, 0.1f));
				}
			}, null, null);
		}

		public void PurchasePreGameBoost(int index, int quantity){
			IBoost boost = GetBoost(index);

			BoostController.Instance.PurchasePreGameBoost(boost, quantity, delegate() {
				MonoBehaviour popupLoadedObject = _currentBoostPopup as MonoBehaviour;
				if(popupLoadedObject != null){
					popupLoadedObject.GetComponent<Popup>().Hide();
				}
			}, null, null);
		}

		public int GetBoostAmountForBoost(int index){
			// Locked slots report -1, which views treat the same as none owned.
			if(index == -1){
				return -1;
			}

			IBoost boost = GetBoost(index);
			return BoostController.Instance.QuantityOfBoost(boost);
		}

		private IEnumerator SelectBoostAfterDelay(int index, float delay){
			yield return new WaitForSeconds(delay);
			
			BoostSelected(index);
		}

		public void BoostSelected(int index){
			// During an active game, selection is ignored while the board is animating or once the
			// goal is reached.
			if(Singleton<ApplicationController>.Instance.IsGameActive()){
				if(!Singleton<AppGameController>.Instance.BoardIsIdle()){
					return;
				}

				if(Singleton<AppGameController>.Instance.ReachedGoal()){
					return;
				}
			}

			IBoost boost = GetBoost(index);
			if(boost == null || boost.Item == null){
				return;
			}

			// In a tutorial, only the boost type the puzzle expects can be selected.
			if(IsInTutorial && !Singleton<AppGameController>.Instance.PuzzleGame.ValidBoostSelectedForTutorial(boost.Item.bonusType)){
				return;
			}

			// Not owned, or not in a game: show the purchase popup, or close it if this slot's
			// popup is already open.
			if(GetBoostAmountForBoost(index) <= 0 || !IsInGame){
				ShowOrHidePopup(index);
				return;
			}


			if(!IsInTutorial){
				// Pressing the staged boost again unstages it and resets every view.
				if(index == _currentBoostIndex){
					BoostController.Instance.StageBoostPendingSelection(null);
					OnBoostsUpdatedCallback();
					return;
				}

				ShowOrHidePopup(-1);
			}
			
			if(IsInGame){
				_currentBoostIndex = index;
				IBoost currentBoost = GetBoost(_currentBoostIndex);
				
				// Only click-and-select boosts are staged here; for other use methods only the
				// index is recorded.
				switch(currentBoost.GetUseMethod()){
					case 
						UseMethod.UseMethodClickAndSelectToUse:
						BoostController.Instance.StageBoostPendingSelection(currentBoost);

						foreach(var boostView in _boostViews){
							boostView.Configure(this);
						}

						break;
				}
				
				TutorialAction.OnBoostSelected();
			}
		}

		private void ShowOrHidePopup(int index){
			MonoBehaviour popupLoadedObject = _currentBoostPopup as MonoBehaviour;
			if(popupLoadedObject != null){
				// Pressing the slot whose popup is already open closes it: the index becomes -1,
				// so no new popup is created.
				if(_currentBoostPopup.Index == index){
					index = -1;
				}

				popupLoadedObject.GetComponent<Popup>().Hide();
			}

			IBoostView boostView = GetBoostView(index);
			if(boostView == null){
				return;
			}
		
			BoostViewConfig config = new BoostViewConfig();
			config.controller = this;
			config.index = boostView.Index;
			// The popup is placed at the pressed button's position.
			config.position = (boostView as MonoBehaviour).transform.position;
		
			ViewManagerExtensions.Create<Popup>(ViewManagerRegistry.MainViewManager, boostPurchaseViewPrefabName, delegate (Popup popup) {
				// The game is paused while a popup is open; OnViewDismiss resumes it.
				if(Singleton<ApplicationController>.Instance.IsGameActive()){
					Singleton<AppGameController>.Instance.SetPaused(true);
				}

				IBoostPurchaseView boostInformation = popup.GetComponent<IBoostPurchaseView>();

				_currentBoostPopup = boostInformation;
				boostInformation.Configure(config);
				// Makes the Android back button hide the popup.
				popup.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
				popup.SubscribeToViewEvents(this);

				popup.Show();
				if(_currentBoostPopup != null){
					_currentBoostPopup.StartUpdateCoroutine();
				}
			});

		}

		private IBoostView GetBoostView(int index){
			// Out-of-range indexes, including -1, return null, which ShowOrHidePopup treats as
			// "only close".
			if(index > -1 && index < _boostViews.Count){
				return _boostViews[index];
			}

			return null;
		}
	}
}
