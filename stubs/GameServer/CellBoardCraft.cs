// Stand-in for the game server behind api.php: the city-builder's crafting, scheduled grants and order board events applied to the user's board, refused when the user can't afford them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belsavel.CellBoard;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;
using Belsavel.Crafting;
using Belsavel.Items;
using Belsavel.Items.ChangeEvents;
using Belsavel.OrderBoard;
using Belsavel.OrderBoard.ChangeEvents;

namespace GameServer
{
	public partial class UserState
	{
		public CraftMessage Craft(int craftId)
		{
			CraftDictionaryMessage crafts = SystemModels.GetValueOrDefault("Crafts") as CraftDictionaryMessage;
			object craft = null;
			crafts?.data.TryGetValue(craftId, out craft);
			return craft is ICraftMessage message ? message.BaseCraft : null;
		}

		// What a crafting, grant or order event did, or null for an event this part does not know.
		private string ApplyCellBoardCraft(string name, SelfDescribingProtobufMessage changeEvent, HashSet<string> changedModels)
		{
			string result;
			switch (name)
			{
				case "StartCraftChangeEventMessage":
					StartCraftChangeEventMessage start = Wire.Contained<StartCraftChangeEventMessage>(changeEvent);
					result = StartCraft(Cell(start.cellChangeEventMessage.cellId), Craft(start.craftId), start.ChangeEventMessage.time, changedModels);
					break;
				case "FertilizeCraftChangeEventMessage":
					result = FertilizeCraft(Cell(Wire.Contained<FertilizeCraftChangeEventMessage>(changeEvent).cellChangeEventMessage.cellId), changedModels);
					break;
				case "HarvestCraftChangeEventMessage":
					HarvestCraftChangeEventMessage harvest = Wire.Contained<HarvestCraftChangeEventMessage>(changeEvent);
					result = HarvestCraft(Cell(harvest.cellChangeEventMessage.cellId), harvest.ChangeEventMessage.time);
					break;
				case "TapOnCellChangeEventMessage":
					result = CollectProduct(Cell(Wire.Contained<TapOnCellChangeEventMessage>(changeEvent).cellChangeEventMessage.cellId));
					break;
				case "GrantScheduledItemChangeEventMessage":
					result = GrantScheduledItem(Wire.Contained<GrantScheduledItemChangeEventMessage>(changeEvent));
					if (result.StartsWith("refused"))
					{
						changedModels.Add(UserScheduledItemGrantList.USER_SCHEDULED_ITEM_GRANT_GAME_CONTEXT_MODEL_KEY);
					}
					break;
				case "OrderBoardAddQuantityChangeEventMessage":
					OrderBoardAddQuantityChangeEventMessage deliver = Wire.Contained<OrderBoardAddQuantityChangeEventMessage>(changeEvent);
					result = DeliverOrder(ActiveOrders().ElementAtOrDefault(deliver.slotId - 1), deliver.ChangeEventMessage.time);
					break;
				case "OrderBoardCompleteOrderChangeEventMessage":
					OrderBoardCompleteOrderChangeEventMessage complete = Wire.Contained<OrderBoardCompleteOrderChangeEventMessage>(changeEvent);
					result = CompleteOrder(ActiveOrders().FirstOrDefault(o => o.BaseOrder.hash == complete.hash), complete.nextTicketId, complete.ChangeEventMessage.time, changedModels);
					break;
				case "SpeedUpOrderBoardCooldownChangeEventMessage":
					SpeedUpOrderBoardCooldownChangeEventMessage speedUp = Wire.Contained<SpeedUpOrderBoardCooldownChangeEventMessage>(changeEvent);
					result = SpeedUpOrder(ActiveOrders().ElementAtOrDefault(speedUp.slotId - 1), speedUp.favorCost, speedUp.ChangeEventMessage.time, changedModels);
					break;
				case "OrderBoardCompletePartialOrderChangeEventMessage":
					OrderBoardCompletePartialOrderChangeEventMessage buy = Wire.Contained<OrderBoardCompletePartialOrderChangeEventMessage>(changeEvent);
					result = BuyMissingItems(ActiveOrders().FirstOrDefault(o => o.BaseOrder.hash == buy.hash), changedModels);
					break;
				default:
					return null;
			}
			if (result.StartsWith("refused"))
			{
				changedModels.UnionWith(new[] { "Board", "UserInfo", "UserOrders" });
			}
			return result;
		}

		private string StartCraft(ICellMessage cell, CraftMessage craft, long time, HashSet<string> changedModels)
		{
			if (cell == null || craft == null)
			{
				return "refused: no such cell or craft";
			}
			if (cell.BaseCell.craftId > 0 || cell.BaseCell.secondaryItemId > 0)
			{
				return "refused: cell " + cell.BaseCell.cellId + " is busy";
			}
			if (UserInfo.level < craft.minLevel && (UserInfo.unlockedItemIds == null || !UserInfo.unlockedItemIds.Contains(craft.CraftKey)))
			{
				return "refused: craft " + craft.craftId + " needs level " + craft.minLevel;
			}
			ItemPartMessage missing = craft.Parts.FirstOrDefault(p => StoredCount(p.partId) < p.quantity);
			if (missing != null)
			{
				return "refused: " + StoredCount(missing.partId) + " of item " + missing.partId + " in storage, " + missing.quantity + " needed";
			}
			string refusal = SpendCurrency(craft.GetCurrencyCost(), craft.favorCost > 0, changedModels);
			if (refusal != null)
			{
				return refusal;
			}
			foreach (ItemPartMessage part in craft.Parts)
			{
				Unstore(part.partId, part.quantity);
			}
			cell.BaseCell.craftId = craft.craftId;
			cell.BaseCell.startTime = time;
			cell.BaseCell.IsFertilized = false;
			return "cell " + cell.BaseCell.cellId + " crafts " + craft.name + ", cash " + UserInfo.cash + ", gems " + UserInfo.favorAmount;
		}

		private string FertilizeCraft(ICellMessage cell, HashSet<string> changedModels)
		{
			CraftMessage craft = cell != null ? Craft(cell.BaseCell.craftId) : null;
			if (craft == null || cell.BaseCell.IsFertilized)
			{
				return "refused: no craft to speed up";
			}
			string refusal = SpendCurrency(craft.fertilizeCost, true, changedModels);
			if (refusal != null)
			{
				return refusal;
			}
			cell.BaseCell.IsFertilized = true;
			return "cell " + cell.BaseCell.cellId + " sped up " + craft.name + ", gems " + UserInfo.favorAmount;
		}

		private string HarvestCraft(ICellMessage cell, long time)
		{
			CraftMessage craft = cell != null ? Craft(cell.BaseCell.craftId) : null;
			if (craft == null)
			{
				return "refused: nothing to harvest";
			}
			if (!cell.BaseCell.IsFertilized && time < cell.BaseCell.startTime + craft.Maturity)
			{
				return "refused: " + craft.name + " is ready in " + (cell.BaseCell.startTime + craft.Maturity - time) + " s";
			}
			cell.BaseCell.craftId = 0;
			cell.BaseCell.startTime = 0;
			cell.BaseCell.IsFertilized = false;
			cell.BaseCell.secondaryItemId = craft.product.itemId;
			return "cell " + cell.BaseCell.cellId + " harvested " + craft.name + ", item " + craft.product.itemId + " waits on it";
		}

		private string CollectProduct(ICellMessage cell)
		{
			if (cell == null || cell.BaseCell.secondaryItemId <= 0)
			{
				return "tapped, nothing to collect";
			}
			int productItemId = cell.BaseCell.secondaryItemId;
			cell.BaseCell.secondaryItemId = 0;
			Store(productItemId, 1);
			return "cell " + cell.BaseCell.cellId + " collected item " + productItemId + ", " + StoredCount(productItemId) + " in storage";
		}

		// Stores a scheduled grant's items once the user's level reaches its threshold, no more than the schedule grants; keeps what was granted.
		private string GrantScheduledItem(GrantScheduledItemChangeEventMessage grant)
		{
			ItemGrantSchedulesMessage schedules = SystemModels.GetValueOrDefault("ItemGrantSchedules") as ItemGrantSchedulesMessage;
			ItemGrantScheduleMessage schedule = null;
			ItemGrantsAtThresholdMessage threshold = null;
			schedules?.data.TryGetValue(grant.scheduleKey, out schedule);
			schedule?.data.TryGetValue(grant.thresholdId, out threshold);
			ItemQuantityMessage scheduled = threshold?.itemsToGrant.FirstOrDefault(i => i.itemId == grant.itemId);
			if (scheduled == null || threshold.thresholdValue > UserInfo.level)
			{
				return "refused: no grant of item " + grant.itemId + " at threshold " + grant.thresholdId + " of " + grant.scheduleKey + " for level " + UserInfo.level;
			}
			UserScheduledItemGrantsMessage grants = (UserScheduledItemGrantsMessage)Models.GetValueOrDefault(UserScheduledItemGrantList.USER_SCHEDULED_ITEM_GRANT_GAME_CONTEXT_MODEL_KEY);
			UserScheduledItemGrantsPerScheduleMessage perSchedule;
			if (!grants.data.TryGetValue(grant.scheduleKey, out perSchedule))
			{
				grants.data[grant.scheduleKey] = perSchedule = new UserScheduledItemGrantsPerScheduleMessage();
			}
			UserScheduledItemGrantPerThresholdMessage perThreshold;
			if (!perSchedule.data.TryGetValue(grant.thresholdId, out perThreshold))
			{
				perSchedule.data[grant.thresholdId] = perThreshold = new UserScheduledItemGrantPerThresholdMessage { itemQuantities = new List<ItemQuantityMessage>() };
			}
			ItemQuantityMessage granted = perThreshold.itemQuantities.FirstOrDefault(i => i.itemId == grant.itemId);
			if ((granted != null ? granted.quantity : 0) + grant.quantity > scheduled.quantity)
			{
				return "refused: item " + grant.itemId + " already granted at threshold " + grant.thresholdId + " of " + grant.scheduleKey;
			}
			if (granted == null)
			{
				perThreshold.itemQuantities.Add(new ItemQuantityMessage(grant.itemId, grant.quantity));
			}
			else
			{
				granted.quantity += grant.quantity;
			}
			Store(grant.itemId, grant.quantity);
			return "granted " + grant.quantity + " of item " + grant.itemId + " (" + grant.scheduleKey + " threshold " + grant.thresholdId + "), " + StoredCount(grant.itemId) + " in storage";
		}

		// The client's board id (Board.BoardId), under which the active orders are kept.
		private const int OrderBoardId = 1;

		public UserOrdersMessage UserOrders
		{
			get { return Models.GetValueOrDefault("UserOrders") as UserOrdersMessage; }
		}

		// The board's active orders by hash, as the client numbers their slots (AppUserOrderBoard.SlotOf).
		public List<IOrderMessage> ActiveOrders()
		{
			ActiveOrdersDictionaryMessage orders = null;
			UserOrders?.activeOrdersPerBoard?.data.TryGetValue(OrderBoardId, out orders);
			return orders == null ? new List<IOrderMessage>() : orders.data.OrderBy(o => o.Key, StringComparer.Ordinal).Select(o => (IOrderMessage)o.Value).ToList();
		}

		private string DeliverOrder(IOrderMessage order, long time)
		{
			if (order == null || order.BaseOrder.deliveryStartedTime > 0 || time < order.BaseOrder.assignedTime + order.BaseOrder.cooldownDurationSeconds)
			{
				return "refused: no order to deliver in that slot";
			}
			ItemQuantityMessage missing = order.BaseOrder.ItemRequirements.FirstOrDefault(i => StoredCount(i.itemId) < i.quantity);
			if (missing != null)
			{
				return "refused: " + StoredCount(missing.itemId) + " of item " + missing.itemId + " in storage, " + missing.quantity + " needed";
			}
			foreach (ItemQuantityMessage item in order.BaseOrder.ItemRequirements)
			{
				Unstore(item.itemId, item.quantity);
			}
			order.BaseOrder.deliveryStartedTime = time;
			return "delivered order " + order.BaseOrder.hash;
		}

		private string CompleteOrder(IOrderMessage order, string nextOrderHash, long time, HashSet<string> changedModels)
		{
			if (order == null || order.BaseOrder.deliveryStartedTime == 0 || time < order.BaseOrder.deliveryStartedTime + order.BaseOrder.maturityDurationSeconds)
			{
				return "refused: order not delivered or not done";
			}
			foreach (ItemQuantityMessage item in order.BaseOrder.ItemRewards)
			{
				StoreOrCredit(item.itemId, item.quantity, changedModels);
			}
			UserOrders.activeOrdersPerBoard.data[OrderBoardId].data.Remove(order.BaseOrder.hash);
			IOrderMessage next = UserOrders.bufferedOrders?.BufferedOrders.Cast<IOrderMessage>().FirstOrDefault(o => o.BaseOrder.hash == nextOrderHash);
			if (next != null)
			{
				UserOrders.bufferedOrders.BufferedOrders.Remove(next);
				next.BaseOrder.assignedTime = time;
				UserOrders.activeOrdersPerBoard.data[OrderBoardId].data[next.BaseOrder.hash] = next;
			}
			return "completed order " + order.BaseOrder.hash + ", cash " + UserInfo.cash + (next != null ? ", order " + next.BaseOrder.hash + " active" : "");
		}

		private string SpeedUpOrder(IOrderMessage order, int favorCost, long time, HashSet<string> changedModels)
		{
			if (order == null || time >= order.BaseOrder.assignedTime + order.BaseOrder.cooldownDurationSeconds)
			{
				return "refused: no cooldown to speed up in that slot";
			}
			string refusal = SpendCurrency(favorCost, true, changedModels);
			if (refusal != null)
			{
				return refusal;
			}
			order.BaseOrder.cooldownDurationSeconds = 0;
			return "sped up order " + order.BaseOrder.hash + ", gems " + UserInfo.favorAmount;
		}

		private string BuyMissingItems(IOrderMessage order, HashSet<string> changedModels)
		{
			if (order == null)
			{
				return "refused: no such order";
			}
			Dictionary<int, int> missing = order.BaseOrder.ItemRequirements.Where(i => StoredCount(i.itemId) < i.quantity).ToDictionary(i => i.itemId, i => i.quantity - StoredCount(i.itemId));
			string refusal = SpendCurrency(missing.Sum(i => i.Value * CellBoardItem(i.Key).favorCost), true, changedModels);
			if (refusal != null)
			{
				return refusal;
			}
			foreach (KeyValuePair<int, int> item in missing)
			{
				Store(item.Key, item.Value);
			}
			return "bought " + string.Join(", ", missing.Select(i => i.Value + " of item " + i.Key)) + " for order " + order.BaseOrder.hash + ", gems " + UserInfo.favorAmount;
		}

		// As BoardStorageManager.StoreBoardItem: a loot item is credited as its currency or experience, any other goes to storage.
		private void StoreOrCredit(int itemId, int quantity, HashSet<string> changedModels)
		{
			CellBoardItemMessage item = CellBoardItem(itemId);
			if (item != null && item.IsLootCash)
			{
				UserInfo.cash += quantity;
			}
			else if (item != null && item.IsLootFavor)
			{
				UserInfo.favorAmount += quantity;
			}
			else if (item != null && item.IsLootExp)
			{
				UserInfo.experience += quantity;
			}
			else
			{
				Store(itemId, quantity);
				return;
			}
			changedModels.Add("UserInfo");
		}

		// Null when the user pays that many gems (or cash), else the refusal.
		private string SpendCurrency(int cost, bool gems, HashSet<string> changedModels)
		{
			int balance = gems ? UserInfo.favorAmount : UserInfo.cash;
			if (balance < cost)
			{
				return "refused: costs " + cost + (gems ? " gems" : " cash") + ", the user has " + balance;
			}
			if (gems)
			{
				UserInfo.favorAmount -= cost;
			}
			else
			{
				UserInfo.cash -= cost;
			}
			changedModels.Add("UserInfo");
			return null;
		}
	}

	// The dynamic values of the crafts and the orders hold one game class each.
	public static class CellBoardCraftJson
	{
		public static void AddConverters(JsonSerializerOptions options)
		{
			options.Converters.Insert(0, new DynamicDictionaryConverter<CraftDictionaryMessage, AppCraftMessage>());
			options.Converters.Insert(0, new BufferedOrdersConverter());
			options.Converters.Insert(0, new KeyedDynamicDictionaryConverter<ActiveOrdersDictionaryMessage, AppOrderMessage>());
		}
	}

	// The buffered orders (a private dynamic list) hold the game's order class.
	public class BufferedOrdersConverter : JsonConverter<UserBufferedOrdersMessage>
	{
		public override UserBufferedOrdersMessage Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
		{
			UserBufferedOrdersMessage orders = new UserBufferedOrdersMessage();
			foreach (JsonElement order in JsonElement.ParseValue(ref reader).GetProperty("bufferedOrders").EnumerateArray())
			{
				orders.BufferedOrders.Add(order.Deserialize<AppOrderMessage>(options));
			}
			return orders;
		}

		public override void Write(Utf8JsonWriter writer, UserBufferedOrdersMessage value, JsonSerializerOptions options)
		{
			throw new NotSupportedException();
		}
	}

	// A dictionary of dynamic values keyed by name ({ "data": { "<key>": {...} } }) that hold one message class: the active orders.
	public class KeyedDynamicDictionaryConverter<D, V> : JsonConverter<D> where D : ProtobufDictionary<string, object>, new()
	{
		public override D Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
		{
			D dictionary = new D();
			foreach (JsonProperty value in JsonElement.ParseValue(ref reader).GetProperty("data").EnumerateObject())
			{
				dictionary.data[value.Name] = value.Value.Deserialize<V>(options);
			}
			return dictionary;
		}

		public override void Write(Utf8JsonWriter writer, D value, JsonSerializerOptions options)
		{
			throw new NotSupportedException();
		}
	}
}
