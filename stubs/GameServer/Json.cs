// Stand-in for the game server behind api.php: the JSON forms of its data files that System.Text.Json does not read by itself.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belsavel.Core.Protobuf;
using Belsavel.Game;
using Belsavel.Levels;

namespace GameServer
{
	// A dictionary keyed by a message (a tile, a recipe amount): [ { "key": {...}, "value": ... }, ... ].
	public class PairListDictionaryConverter : JsonConverterFactory
	{
		public override bool CanConvert(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>) && typeof(ProtobufMessage).IsAssignableFrom(type.GetGenericArguments()[0]);
		}

		public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options)
		{
			return (JsonConverter)Activator.CreateInstance(typeof(PairListConverter<,>).MakeGenericType(type.GetGenericArguments()));
		}

		private class PairListConverter<K, V> : JsonConverter<Dictionary<K, V>>
		{
			private class Pair
			{
				public K key;
				public V value;
			}

			public override Dictionary<K, V> Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
			{
				Dictionary<K, V> data = new Dictionary<K, V>();
				foreach (Pair pair in JsonSerializer.Deserialize<List<Pair>>(ref reader, options))
				{
					data[pair.key] = pair.value;
				}
				return data;
			}

			public override void Write(Utf8JsonWriter writer, Dictionary<K, V> data, JsonSerializerOptions options)
			{
				List<Pair> pairs = new List<Pair>();
				foreach (KeyValuePair<K, V> entry in data)
				{
					pairs.Add(new Pair { key = entry.Key, value = entry.Value });
				}
				JsonSerializer.Serialize(writer, pairs, options);
			}
		}
	}

	// A slot's tile (TileSlotMessage.tile, a dynamic ProtobufMessage) is the game's AppTileMessage.
	public class TileMessageConverter : JsonConverter<ProtobufMessage>
	{
		public override ProtobufMessage Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
		{
			return JsonSerializer.Deserialize<AppTileMessage>(ref reader, options);
		}

		public override void Write(Utf8JsonWriter writer, ProtobufMessage value, JsonSerializerOptions options)
		{
			JsonSerializer.Serialize(writer, value, value.GetType(), options);
		}
	}

	// The user's level progress: { "data": { "<level id>": { "levelProgress": { "highScore": N, "stars": N } } } }, the game's AppLevelProgressMessage values.
	public class LevelProgressDictionaryConverter : JsonConverter<LevelProgressDictionaryMessage>
	{
		private class Progress
		{
			public Dictionary<int, AppLevelProgressMessage> data = new Dictionary<int, AppLevelProgressMessage>();
		}

		public override LevelProgressDictionaryMessage Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
		{
			LevelProgressDictionaryMessage progress = new LevelProgressDictionaryMessage();
			foreach (KeyValuePair<int, AppLevelProgressMessage> level in JsonSerializer.Deserialize<Progress>(ref reader, options).data)
			{
				progress.data[level.Key] = level.Value;
			}
			return progress;
		}

		public override void Write(Utf8JsonWriter writer, LevelProgressDictionaryMessage value, JsonSerializerOptions options)
		{
			Progress progress = new Progress();
			foreach (KeyValuePair<int, object> level in value.data)
			{
				progress.data[level.Key] = (AppLevelProgressMessage)level.Value;
			}
			JsonSerializer.Serialize(writer, progress, options);
		}
	}
}
