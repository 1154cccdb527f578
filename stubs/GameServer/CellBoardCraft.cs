// Stand-in for the game server behind api.php: the city-builder's crafting, loot drops, scheduled grants and order board events applied to the user's board, refused when the user can't afford them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belsavel.CellBoard;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;
using Belsavel.Crafting;
using Belsavel.Items;
using Belsavel.Items.ChangeEvents;
using ProtoBuf;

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

		// What a crafting, loot, grant or order event did, or null for an event this part does not know.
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
				default:
					return null;
			}
			if (result.StartsWith("refused"))
			{
				changedModels.UnionWith(new[] { "Board", "UserInfo" });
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

	// The city-builder's message classes whose data the JSON files name by their protobuf names (private fields such as CraftMessage's maturity and parts), and whose dynamic values hold one class each.
	public static class CellBoardCraftJson
	{
		public static void AddConverters(JsonSerializerOptions options)
		{
			options.Converters.Insert(0, new DynamicDictionaryConverter<CraftDictionaryMessage, AppCraftMessage>());
			options.Converters.Insert(0, new ProtoFieldsConverter<CraftMessage>(null));
		}
	}

	// Reads a message's [ProtoMember] fields, the private ones by their protobuf name; a dynamic (object) list or value holds the given class.
	public class ProtoFieldsConverter<T> : JsonConverter<T> where T : new()
	{
		private readonly Type _objectType;

		public ProtoFieldsConverter(Type objectType)
		{
			_objectType = objectType;
		}

		public override T Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
		{
			JsonElement json = JsonElement.ParseValue(ref reader);
			T message = new T();
			foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				ProtoMemberAttribute member = field.GetCustomAttribute<ProtoMemberAttribute>();
				JsonElement value;
				if (member == null || !json.TryGetProperty(field.IsPublic ? field.Name : member.Name ?? field.Name, out value))
				{
					continue;
				}
				if (field.FieldType == typeof(object))
				{
					field.SetValue(message, value.Deserialize(_objectType, options));
				}
				else if (field.FieldType == typeof(object[]) || field.FieldType == typeof(List<object>))
				{
					List<object> values = value.EnumerateArray().Select(v => v.Deserialize(_objectType, options)).ToList();
					field.SetValue(message, field.FieldType == typeof(object[]) ? (object)values.ToArray() : values);
				}
				else
				{
					field.SetValue(message, value.Deserialize(field.FieldType, options));
				}
			}
			return message;
		}

		public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
		{
			throw new NotSupportedException();
		}
	}
}
