/*
 * Central store for boosts. It keeps one IBoost per item id and free quantities per BonusType, and
 * counts paid quantities in PuzzleUserInfo under the bonus type's int value. A boost can be staged
 * so the next tap on a board tile uses it. Every change that alters quantities or the staged boost
 * raises OnBoostsUpdatedEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Game.Boosts;
using Belsavel.InputHandling;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	public class BoostController : Singleton<BoostController>
	{
		/// <summary>
		/// Starts with an empty delegate, so raising it without subscribers is safe.
		/// </summary>
		public event Action OnBoostsUpdatedEvent = delegate { };

		private Dictionary<int, IBoost> _boosts = new Dictionary<int, IBoost>();
		private Dictionary<BonusType, int> _freeBoosts = new Dictionary<BonusType, int>();
		private IBoost _stagedBoost;
		/// <summary>
		/// The frame in which a boost was staged; -1 before any staging.
		/// </summary>
		private int _stagedFrame = -1;

		/// <summary>
		/// Boosts are created once per item id and cached. Only TypeDestroyer and ExtraMoves items
		/// get a boost. Other or unknown items return null and are not cached, so they are looked
		/// up again on each call.
		/// </summary>
		public IBoost GetBoostForItemId(int itemId)
		{
			IBoost boost;
			if (_boosts.TryGetValue(itemId, out boost))
			{
				return boost;
			}

			AppItemMessage item = AppItemList.Instance.LoadById(itemId);
			if (item == null)
			{
				return null;
			}

			switch (item.bonusType)
			{
				case BonusType.BonusTypeTypeDestroyer:
					boost = new BoostTypeDestroyer();
					break;
				case BonusType.BonusTypeExtraMoves:
					boost = new BoostExtraMoves();
					break;
				default:
					return null;
			}

			boost.Item = item;
			_boosts[itemId] = boost;
			return boost;
		}

		public int QuantityOfBoost(IBoost boost)
		{
			if (boost == null || boost.Item == null)
			{
				return 0;
			}

			// The total is free plus paid; for example, 2 free and 3 paid give 5.
			return FreeQuantityOfBoost(boost) + PuzzleUserInfo.Instance.QuantityForItem((int)boost.Item.bonusType);
		}

		public void AddBoost(IBoost boost, int quantity, bool free)
		{
			if (boost == null || boost.Item == null || quantity <= 0)
			{
				return;
			}

			// Free boosts live only in this controller; paid ones go to PuzzleUserInfo.
			if (free)
			{
				_freeBoosts[boost.Item.bonusType] = FreeQuantityOfBoost(boost) + quantity;
			}
			else
			{
				PuzzleUserInfo.Instance.AddItem((int)boost.Item.bonusType, quantity);
			}

			OnBoostsUpdatedEvent();
		}

		public void RemoveSingleBoost(IBoost boost)
		{
			if (QuantityOfBoost(boost) <= 0)
			{
				return;
			}

			// Free boosts are spent first. For example, with 1 free and 3 paid, this call removes
			// the free entry and the next one takes a paid boost.
			bool free = FreeQuantityOfBoost(boost) > 0;
			if (free)
			{
				int remaining = FreeQuantityOfBoost(boost) - 1;
				if (remaining > 0)
				{
					_freeBoosts[boost.Item.bonusType] = remaining;
				}
				else
				{
					_freeBoosts.Remove(boost.Item.bonusType);
				}
			}
			else
			{
				PuzzleUserInfo.Instance.RemoveSingleItem((int)boost.Item.bonusType);
				ItemManager.UseItem(boost.Item, 1);
			}

			AppBoardLevelState levelState = CurrentLevelState();
			// When a game is active, the item is recorded as used, and also as paid-used when no
			// free boost covered it.
			if (levelState != null)
			{
				levelState.allItemsUsed.Add(boost.Item.BaseItem.itemId);
				if (!free)
				{
					levelState.allPaidItemsUsed.Add(boost.Item.BaseItem.itemId);
				}
			}

			if (_stagedBoost == boost)
			{
				_stagedBoost = null;
			}

			OnBoostsUpdatedEvent();
		}

		public void ClearFreeBoosts()
		{
			if (_freeBoosts.Count == 0)
			{
				return;
			}

			// ClearFreeBoosts raises no event when nothing was free. ClearAllBoosts always raises
			// one, and both keep paid quantities.
			_freeBoosts.Clear();
			_stagedBoost = null;
			OnBoostsUpdatedEvent();
		}

		public void ClearAllBoosts()
		{
			_freeBoosts.Clear();
			_stagedBoost = null;
			OnBoostsUpdatedEvent();
		}

		public void PurchaseBoost(IBoost boost, int quantity, Action postPurchaseSuccessAction = null,
		                          Action postPurchaseErrorAction = null, Action postPurchaseCancelAction = null)
		{
			// Buying here can use UseOnPurchase boosts right away; the pre-game variant below only
			// adds them.
			Purchase(boost, quantity, true, postPurchaseSuccessAction, postPurchaseErrorAction, postPurchaseCancelAction);
		}

		public void PurchasePreGameBoost(IBoost boost, int quantity, Action postPurchaseSuccessAction = null,
		                                 Action postPurchaseErrorAction = null, Action postPurchaseCancelAction = null)
		{
			Purchase(boost, quantity, false, postPurchaseSuccessAction, postPurchaseErrorAction, postPurchaseCancelAction);
		}

		public void StageBoostPendingSelection(IBoost boost)
		{
			_stagedBoost = boost;
			_stagedFrame = Time.frameCount;
		}

		/// <summary>
		/// This returns true while still waiting for a valid tap. The tap that staged the boost is
		/// ignored by the frame check. A tap on an empty slot, a slot the tutorial rejects, or a
		/// slot where the boost cannot be used keeps waiting.
		/// </summary>
		public bool WaitingForTouchSelection(AppPuzzleBoard board)
		{
			if (_stagedBoost == null)
			{
				return false;
			}

			if (board == null || Time.frameCount == _stagedFrame || !TouchInput.IsTouchUp)
			{
				return true;
			}

			TileSlot slot = board.SlotAtTouchPosition(TouchInput.TouchPosition);
			if (slot == null || !slot.HasTile())
			{
				return true;
			}

			AppGameController gameController = Singleton<AppGameController>.Instance;
			if (gameController.InTutorial() && !gameController.ValidBoostSlotSelectedForTutorial(slot))
			{
				return true;
			}

			IBoost boost = _stagedBoost;
			if (!boost.AttemptToUse(slot, board.GetComponent<AppBoardController>()))
			{
				return true;
			}

			// The boost is unstaged only after a successful use; then the tutorial is told and
			// listeners are notified.
			_stagedBoost = null;
			TutorialAction.OnBoostUsedOnSlot(boost);
			OnBoostsUpdatedEvent();
			return false;
		}

		/// <summary>
		/// This returns null outside an active game or when no object carries the BoardController
		/// tag.
		/// </summary>
		private AppBoardLevelState CurrentLevelState()
		{
			if (!Singleton<ApplicationController>.Instance.IsGameActive())
			{
				return null;
			}

			GameObject boardObject = GameObject.FindGameObjectWithTag("BoardController");
			if (boardObject == null)
			{
				return null;
			}

			AppBoardController boardController = boardObject.GetComponent<AppBoardController>();
			return boardController != null ? boardController.levelState : null;
		}

		private int FreeQuantityOfBoost(IBoost boost)
		{
			int quantity;
			_freeBoosts.TryGetValue(boost.Item.bonusType, out quantity);
			return quantity;
		}

		private void Purchase(IBoost boost, int quantity, bool useOnPurchase, Action postPurchaseSuccessAction,
		                      Action postPurchaseErrorAction, Action postPurchaseCancelAction)
		{
			if (boost == null || boost.Item == null)
			{
				if (postPurchaseErrorAction != null)
				{
					postPurchaseErrorAction();
				}
				return;
			}

			// Bought items are added as paid. Each AttemptToUse on a UseOnPurchase boost spends
			// one through RemoveSingleBoost, so a quantity of 2 adds 2 and then uses both.
			ItemManager.BuyItem(boost.Item, quantity, delegate() {
				AddBoost(boost, quantity, false);

				if (useOnPurchase && boost.GetUseMethod() == UseMethod.UseMethodUseOnPurchase)
				{
					for (int i = 0; i < quantity; i++)
					{
						boost.AttemptToUse();
					}
				}

				if (postPurchaseSuccessAction != null)
				{
					postPurchaseSuccessAction();
				}
			}, postPurchaseErrorAction, postPurchaseCancelAction);
		}
	}
}
