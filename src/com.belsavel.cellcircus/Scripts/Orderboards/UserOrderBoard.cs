/*
 * Keeps a user's orders, a buffer of pending ones plus per-board maps of active ones keyed by
 * order hash, and moves each order through timed stages using board storage and favor-point
 * currency. An order leaves the buffer through SetOrderActive, which stamps its assigned time and
 * files it under the current board. After its cooldown, DeliverOrder takes its required items and
 * starts the maturity timer. After maturity, CompleteOrder stores its rewards, activates the next
 * buffered order and drops the finished one. Each action first calls its matching Can… check, two
 * paid shortcuts skip the cooldown or supply missing items, and subclasses set both favor-point
 * prices.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using Belsavel.Items;
using Belsavel.Currency;

namespace Belsavel.OrderBoard
{
	public abstract class UserOrderBoard<T,S> : GameContextModel<UserOrdersMessage, S> where T : IOrderMessage where S : UnityEngine.MonoBehaviour
	{
		public UserOrdersMessage UserOrders
		{
			get { return this.Data; }
		}

		/// <summary>
		/// Searches every board's active orders and returns the first one filed under the hash,
		/// cast to T. It returns default(T) when the model, its maps or the hash are missing, or
		/// when nothing matches.
		/// </summary>
		public T GetActiveOrder (string hash)
		{
			if (this.Data == null || this.Data.activeOrdersPerBoard == null || this.Data.activeOrdersPerBoard.data == null || string.IsNullOrEmpty (hash))
			{
				return default(T);
			}

			foreach (KeyValuePair<int, ActiveOrdersDictionaryMessage> pair in this.Data.activeOrdersPerBoard.data)
			{
				if (pair.Value == null || pair.Value.data == null)
				{
					continue;
				}
				object order;
				if (pair.Value.data.TryGetValue(hash, out order))
				{
					return (T)order;
				}
			}
			return default(T);
		}

		/// <summary>
		/// Removes the hash from the first board map that holds it and stops there, so a hash filed
		/// under two boards loses only one entry.
		/// </summary>
		public void DeleteActiveOrder (string hash)
		{
			if (this.Data == null || this.Data.activeOrdersPerBoard == null || this.Data.activeOrdersPerBoard.data == null || string.IsNullOrEmpty (hash))
			{
				return;
			}

			foreach (KeyValuePair<int, ActiveOrdersDictionaryMessage> pair in this.Data.activeOrdersPerBoard.data)
			{
				if (pair.Value == null || pair.Value.data == null)
				{
					continue;
				}

				if (pair.Value.data.ContainsKey (hash))
				{
					pair.Value.data.Remove (hash);
					return;
				}
			}
		}

		/// <summary>
		/// Returns null both when the maps are absent and when the board has no entry, so callers
		/// can't tell these cases apart.
		/// </summary>
		protected ActiveOrdersDictionaryMessage GetActiveOrdersForBoard(int boardId)
		{
			if (this.Data == null || this.Data.activeOrdersPerBoard == null || this.Data.activeOrdersPerBoard.data == null)
			{
				return null;
			}
			
			ActiveOrdersDictionaryMessage orders = null;
			
			if (this.Data.activeOrdersPerBoard.data.TryGetValue(boardId, out orders))
			{
				return orders;
			}

			return null;
		}

		/// <summary>
		/// Linear scan of the buffer comparing BaseOrder.hash, returning default(T) when nothing
		/// matches.
		/// </summary>
		public T GetBufferedOrder(string hash)
		{
			if (this.Data == null || this.Data.bufferedOrders == null)
			{
				return default(T);
			}

			for (int i = 0; i < this.Data.bufferedOrders.BufferedOrders.Count; i++)
			{
				T candidateOrder = (T)this.Data.bufferedOrders.BufferedOrders[i];
				if (candidateOrder.BaseOrder.hash == hash)
				{
                    return candidateOrder;
				}
			}
			return default(T);
		}

		/// <summary>
		/// Ready once the maturity window since delivery has fully passed: with deliveryStartedTime
		/// 1000 and maturityDurationSeconds 300, it is false at Now 1299 and true from 1300.
		/// </summary>
		public virtual bool CanCompleteOrder(IOrderMessage order)
		{
			if (order == null)
			{
				return false;
			}
			if (order.BaseOrder.deliveryStartedTime + order.BaseOrder.maturityDurationSeconds > TimeUtils.Now)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Requires the cooldown since assignment to have ended, with the same inclusive boundary
		/// as CanCompleteOrder, and every required item to pass HasItem in board storage.
		/// </summary>
		public virtual bool CanDeliverOrder(IOrderMessage order)
		{
			if (order == null)
			{
				return false;
			}
			if (order.BaseOrder.assignedTime + order.BaseOrder.cooldownDurationSeconds > TimeUtils.Now)
			{
				return false;
			}
			for (int i = 0; i < order.BaseOrder.ItemRequirements.Length; ++i)
			{
				ItemQuantityMessage itemData = order.BaseOrder.ItemRequirements[i];
				if (!BoardStorageManager.Instance.HasItem(itemData))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A null time means now. Returns false once the cooldown ended strictly before that time;
		/// at the exact end it still proceeds with zero remaining time. A cost of zero is accepted
		/// without asking the currency manager.
		/// </summary>
		public virtual bool CanFertilizeCooldownOnOrder(IOrderMessage order, long? time)
		{
			if (order == null)
			{
				return false;
			}
			if (time == null) {
				time = TimeUtils.Now;
			}
			if (time != null && order.BaseOrder.assignedTime + order.BaseOrder.cooldownDurationSeconds < time)
			{
				return false;
			}

			int favorCost = GetFavorCostToSpeedUpCooldownOnOrder(order, time);
			return (favorCost == 0 || Singleton<CurrencyManager>.Instance.CheckIfUserCanAfford(favorCost, CurrencyManager.CurrencyType.FAVORPOINTS));
		}

		/// <summary>
		/// Open only after the cooldown ends; a zero cost skips the affordability check.
		/// </summary>
		public virtual bool CanBuyMissingItemsForOrder(IOrderMessage order)
		{
			if (order == null)
			{
				return false;
			}
			if (order.BaseOrder.assignedTime + order.BaseOrder.cooldownDurationSeconds > TimeUtils.Now)
			{
				return false;
			}
			int cost = GetPartialCompleteFavorCost(order);
			return (cost == 0 || Singleton<CurrencyManager>.Instance.CheckIfUserCanAfford(cost, CurrencyManager.CurrencyType.FAVORPOINTS));
		}

		/// <summary>
		/// Re-checks CanDeliverOrder, so callers need not. Removes each required item from storage,
		/// then sets deliveryStartedTime, which starts the maturity window that CanCompleteOrder
		/// waits on. The callback runs only on success.
		/// </summary>
		protected bool DeliverOrder(IOrderMessage order, Action callback)
		{
			if (!CanDeliverOrder(order))
			{
				return false;
			}
			for (int i = 0; i < order.BaseOrder.ItemRequirements.Length; ++i)
			{
				ItemQuantityMessage itemData = order.BaseOrder.ItemRequirements[i];
				BoardStorageManager.Instance.UnstoreItem(itemData);
			}
			order.BaseOrder.deliveryStartedTime = TimeUtils.Now;
			if (callback != null)
			{
				callback();
			}
			return true;
		}

		/// <summary>
		/// With shouldDiscard, the maturity check and the rewards are skipped, but the next
		/// buffered order is still activated and this one removed. The callback gets the activated
		/// order, or null when nextOrderHash matches nothing. It runs before the delete, so it
		/// still sees the finished order as active. The null check before DeleteActiveOrder matters
		/// only when a null order is discarded.
		/// </summary>
		protected bool CompleteOrder(IOrderMessage order, string nextOrderHash, bool shouldDiscard, Action<IOrderMessage> callback)
		{
			if (!CanCompleteOrder(order) && !shouldDiscard)
			{
				return false;
			}
			if (!shouldDiscard)
			{
				for (int i = 0; i < order.BaseOrder.ItemRewards.Length; ++i)
				{
					ItemQuantityMessage itemData = order.BaseOrder.ItemRewards[i];
					BoardStorageManager.Instance.StoreBoardItem(itemData);
				}
			}


			// side effect. :(
			IOrderMessage activatedOrder = (IOrderMessage)GetBufferedOrder(nextOrderHash);
			if (activatedOrder != null)
			{
				this.SetOrderActive(activatedOrder);
			}

			if (callback != null)
			{
				callback(activatedOrder);
			}
			if (order != null)
			{
				DeleteActiveOrder(order.BaseOrder.hash);
			}

			return true;
		}

		/// <summary>
		/// Charges the cost computed for the given time, then zeroes cooldownDurationSeconds so the
		/// cooldown checks pass at once. The callback receives the amount spent.
		/// </summary>
		protected bool FertilizeCooldownOnOrder(IOrderMessage order, long? time, Action<int> callback)
		{
			if (!CanFertilizeCooldownOnOrder(order, time))
			{
				return false;
			}
			int cost = GetFavorCostToSpeedUpCooldownOnOrder(order, time);
			Singleton<CurrencyManager>.Instance.SpendCurrency(cost, CurrencyManager.CurrencyType.FAVORPOINTS);
			order.BaseOrder.cooldownDurationSeconds = 0;
			if (callback != null)
			{
				callback(cost);
			}
			return true;
		}

		/// <summary>
		/// The favor cost is spent before any item is stored.
		/// </summary>
		protected bool BuyMissingItemsForOrder (IOrderMessage order, Action<int> callback)
		{
			if (!CanBuyMissingItemsForOrder(order))
			{
				return false;
			}

			int cost = this.GetPartialCompleteFavorCost (order);
			Singleton<CurrencyManager>.Instance.SpendCurrency(cost,
			                                                  CurrencyManager.CurrencyType.FAVORPOINTS);

			for (int i = 0; i < order.BaseOrder.ItemRequirements.Length; ++i)
			{
				ItemQuantityMessage itemData = order.BaseOrder.ItemRequirements[i];

				// Tops storage up to the required count only: needing 5 with 2 stored adds 3,
				// while 7 stored gives max(0, -2) = 0 and adds nothing.
				int missingQuantity = Math.Max(0, itemData.quantity - BoardStorageManager.Instance.GetNumberInStorage(itemData.itemId));
				if (missingQuantity > 0)
				{
					BoardStorageManager.Instance.StoreBoardItem (itemData.itemId, missingQuantity, false);
				}
			}

			if (callback != null)
			{
				callback(cost);
			}
			return true;
		}

        /// <summary>
        /// Moves a buffered order into the active map of the board currently held by SharedBoard,
        /// creating that board's map on first use. Setting assignedTime restarts its cooldown from
        /// now.
        /// </summary>
        protected void SetOrderActive(IOrderMessage order)
        {
			order.BaseOrder.assignedTime = TimeUtils.Now;
			if (this.Data.activeOrdersPerBoard == null)
			{
				this.Data.activeOrdersPerBoard = new UserActiveOrdersPerBoardDictionaryMessage();
			}

			if (!this.Data.activeOrdersPerBoard.data.ContainsKey(Singleton<SharedBoard>.Instance.BoardId))
			{
				this.Data.activeOrdersPerBoard.data.Add(Singleton<SharedBoard>.Instance.BoardId, new ActiveOrdersDictionaryMessage());
			}

			ActiveOrdersDictionaryMessage activeOrders = this.Data.activeOrdersPerBoard.data[Singleton<SharedBoard>.Instance.BoardId];
			activeOrders.data.Add(order.BaseOrder.hash, order);

			this.Data.bufferedOrders.BufferedOrders.Remove(order);
        }

		/// <summary>
		/// Remaining cooldown is assignedTime + cooldownDurationSeconds - time. With assignedTime
		/// 1000, a cooldown of 600 and time 1200, it is 400, which is passed to the prorating
		/// converter along with the full 600 and the subclass base cost.
		/// </summary>
		protected virtual int GetFavorCostToSpeedUpCooldownOnOrder(IOrderMessage order, long? time)
		{
			if (time == null) {
				time = (long) TimeUtils.Now;
			}

			long remainingTime = order.BaseOrder.assignedTime + order.BaseOrder.cooldownDurationSeconds - (long) time;
			return CurrencyConverterFactory.GetFactory().ProratedFertilizeCost(order.BaseOrder.cooldownDurationSeconds,
			                                                                   this.GetBaseFertilizeCostToSpeedUpCooldown(),
			                                                                   (int) remainingTime, 1);
		}

		/// <summary>
		/// Subclass-supplied base price for skipping a full cooldown, before proration.
		/// </summary>
		protected abstract int GetBaseFertilizeCostToSpeedUpCooldown();

		/// <summary>
		/// Subclass-supplied favor price for supplying whatever required items are missing from
		/// storage.
		/// </summary>
		protected abstract int GetPartialCompleteFavorCost (IOrderMessage order);
	}
}
