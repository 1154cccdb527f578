/*
 * Adapts the generic order board to the shared board. Active orders come from the shared board's
 * id, sorted by key. Each action looks up the order by hash, works out its 1-based slot, and calls
 * the matching base operation with a callback that queues a change event carrying that slot. The
 * speed-up base cost comes from cooldownSpeedUpCost, and the missing-items price comes from a
 * parts list.
 */
using System.Collections.Generic;
using System.Linq;
using Belsavel.CellBoard;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Items;
using Belsavel.OrderBoard.ChangeEvents;

namespace Belsavel.OrderBoard
{
	public class AppUserOrderBoard : UserOrderBoard<AppOrderMessage, AppUserOrderBoard>
	{
		public int cooldownSpeedUpCost;

		public List<AppOrderMessage> ActiveOrders
		{
			get
			{
				ActiveOrdersDictionaryMessage orders = GetActiveOrdersForBoard(Singleton<SharedBoard>.Instance.BoardId);
				if (orders == null)
				{
					return new List<AppOrderMessage>();
				}
				// Ordering by dictionary key gives slot numbers a fixed basis. Missing data yields
				// an empty list rather than null.
				return orders.data.OrderBy(pair => pair.Key).Select(pair => (AppOrderMessage)pair.Value).ToList();
			}
		}

		/// <summary>
		/// 1-based position among ActiveOrders, matched by hash; an order that is not found gives
		/// 0.
		/// </summary>
		public int SlotOf(IOrderMessage order)
		{
			return ActiveOrders.FindIndex(o => o.BaseOrder.hash == order.BaseOrder.hash) + 1;
		}

		public bool Deliver(string hash)
		{
			AppOrderMessage order = GetActiveOrder(hash);
			// The slot is taken before DeliverOrder runs, so the queued event carries the slot the
			// order held when the action started.
			int slotId = SlotOf(order);
			return DeliverOrder(order, delegate {
				// Each requirement becomes an (itemId, quantity) pair, e.g. 3 of item 12 gives
				// (12, 3).
				KeyValuePair<int, int>[] items = order.BaseOrder.ItemRequirements.Select(item => new KeyValuePair<int, int>(item.itemId, item.quantity)).ToArray();
				ChangeEventController.Instance.AddChangeEvent(new OrderBoardAddQuantityChangeEventMessage(slotId, items));
			});
		}

		public bool Complete(string hash)
		{
			AppOrderMessage order = GetActiveOrder(hash);
			int slotId = SlotOf(order);
			// Hash of the first buffered order, or null when there is none, e.g. buffered [A, B]
			// gives A's hash.
			string nextOrderHash = UserOrders.bufferedOrders != null && UserOrders.bufferedOrders.BufferedOrders.Count > 0 ? ((IOrderMessage)UserOrders.bufferedOrders.BufferedOrders[0]).BaseOrder.hash : null;
			return CompleteOrder(order, nextOrderHash, false, delegate(IOrderMessage activatedOrder) {
				OrderBoardCompleteOrderChangeEventMessage changeEvent = new OrderBoardCompleteOrderChangeEventMessage();
				// Records the next order's hash only when the base call reports an activated
				// order.
				changeEvent.Initialize(slotId, activatedOrder != null ? nextOrderHash : null, new Dictionary<int, int>(), hash);
				ChangeEventController.Instance.AddChangeEvent(changeEvent);
			});
		}

		public bool SpeedUp(string hash)
		{
			AppOrderMessage order = GetActiveOrder(hash);
			int slotId = SlotOf(order);
			return FertilizeCooldownOnOrder(order, null, delegate(int cost) {
				ChangeEventController.Instance.AddChangeEvent(new SpeedUpOrderBoardCooldownChangeEventMessage(slotId, cost));
			});
		}

		public bool BuyMissingItems(string hash)
		{
			AppOrderMessage order = GetActiveOrder(hash);
			int slotId = SlotOf(order);
			return BuyMissingItemsForOrder(order, delegate(int cost) {
				OrderBoardCompletePartialOrderChangeEventMessage changeEvent = new OrderBoardCompletePartialOrderChangeEventMessage();
				changeEvent.Initialize(slotId, null, cost, new Dictionary<int, int>(), hash);
				ChangeEventController.Instance.AddChangeEvent(changeEvent);
			});
		}

		public int SpeedUpCost(IOrderMessage order)
		{
			return GetFavorCostToSpeedUpCooldownOnOrder(order, null);
		}

		public int BuyMissingItemsCost(IOrderMessage order)
		{
			return GetPartialCompleteFavorCost(order);
		}

		protected override int GetBaseFertilizeCostToSpeedUpCooldown()
		{
			return cooldownSpeedUpCost;
		}

		protected override int GetPartialCompleteFavorCost(IOrderMessage order)
		{
			// Puts every requirement into a ConstructablePartList at its full quantity and uses
			// that list's BuyAllCost as the price.
			ConstructablePartList parts = new ConstructablePartList();
			parts.AppendParts(order.BaseOrder.ItemRequirements.Select(item => new ItemPartMessage { partId = item.itemId, quantity = item.quantity }).ToArray());
			return parts.BuyAllCost;
		}
	}
}
