// Stand-in for the game server behind api.php: the city-builder's loot drops. A loot-dropping event comes wrapped in a LootChangeEventMessage with the drops the client rolled; the wrapped event is applied, then the drops' rewards reach the user's storage or currencies, recorded and not sent back (the game's doobers give them on its side).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;
using Belsavel.Loot;

namespace GameServer
{
	public partial class UserState
	{
		// What a loot event did, or null for an event this part does not know.
		private string ApplyCellBoardLoot(string name, SelfDescribingProtobufMessage changeEvent, HashSet<string> changedModels)
		{
			if (name != "LootChangeEventMessage")
			{
				return null;
			}
			LootChangeEventMessage loot = Wire.Contained<LootChangeEventMessage>(changeEvent);
			string result = ShortName(loot.wrappedChangeEventMessage.type) + ": " + Apply(loot.wrappedChangeEventMessage, changedModels);
			if (result.Contains("refused") || loot.lootDropIds == null)
			{
				return result;
			}
			foreach (KeyValuePair<int, int> drop in loot.lootDropIds.data)
			{
				LootDropItemRewardMessage reward = LootDrop(drop.Key)?.reward as LootDropItemRewardMessage;
				if (reward == null)
				{
					result += "; drop " + drop.Key + " gives nothing";
					continue;
				}
				StoreOrCredit(reward.itemId, reward.itemQuantity * drop.Value, changedModels);
				result += "; drop " + drop.Key + " gives " + reward.itemQuantity * drop.Value + " of item " + reward.itemId;
			}
			return result;
		}

		private BaseLootDropMessage LootDrop(int dropId)
		{
			LootPoolDictionaryMessage pools = SystemModels.GetValueOrDefault("LootPools") as LootPoolDictionaryMessage;
			return pools?.data.Values.SelectMany(p => p.lootDrops ?? new object[0]).OfType<ILootDropMessage>().Select(d => d.BaseLootDrop()).FirstOrDefault(d => d.id == dropId);
		}
	}

	// A loot pool's drops are the game's BaseLootDropMessage; each drop's reward (dynamic) is { "type": "<message class full name>", "value": { <its fields> } }.
	public static class CellBoardLootJson
	{
		public static void AddConverters(JsonSerializerOptions options)
		{
			options.Converters.Insert(0, new LootPoolConverter());
		}

		private class Drop
		{
			public int id;
			public string dropKey;
			public int minLevel;
			public int maxLevel;
			public int maxRolls;
			public int weight;
			public ModelFile reward;
		}

		private class Pool
		{
			public string dropKey;
			public List<Drop> lootDrops;
		}

		private class LootPoolConverter : JsonConverter<LootPoolMessage>
		{
			public override LootPoolMessage Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
			{
				Pool pool = JsonSerializer.Deserialize<Pool>(ref reader, options);
				LootPoolMessage message = new LootPoolMessage();
				message.dropKey = pool.dropKey;
				message.lootDrops = pool.lootDrops.Select(d => (object)new BaseLootDropMessage
				{
					id = d.id, dropKey = d.dropKey, minLevel = d.minLevel, maxLevel = d.maxLevel, maxRolls = d.maxRolls, weight = d.weight,
					reward = d.reward?.value.Deserialize(typeof(ProtobufMessage).Assembly.GetType(d.reward.type, true), options)
				}).ToArray();
				return message;
			}

			public override void Write(Utf8JsonWriter writer, LootPoolMessage value, JsonSerializerOptions options)
			{
				throw new NotSupportedException();
			}
		}
	}
}
