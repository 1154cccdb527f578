// Stand-in for the game server behind api.php: the JSON forms of its data files that System.Text.Json does not read by itself (read only).
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belsavel.Core.Protobuf;
using Belsavel.Game;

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
				throw new NotSupportedException();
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
			throw new NotSupportedException();
		}
	}

	// A dictionary of dynamic values ({ "data": { "<id>": {...} } }) holds the game's one message class for it: level progress, items.
	public class DynamicDictionaryConverter<D, V> : JsonConverter<D> where D : ProtobufDictionary<int, object>, new()
	{
		private class Values
		{
			public Dictionary<int, V> data = new Dictionary<int, V>();
		}

		public override D Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
		{
			D dictionary = new D();
			foreach (KeyValuePair<int, V> entry in JsonSerializer.Deserialize<Values>(ref reader, options).data)
			{
				dictionary.data[entry.Key] = entry.Value;
			}
			return dictionary;
		}

		public override void Write(Utf8JsonWriter writer, D value, JsonSerializerOptions options)
		{
			throw new NotSupportedException();
		}
	}

	// A list of dynamic values (DisplayNoticesMessage.displayNotices): [ { "type": "<message class full name>", "value": { <its fields> } }, ... ].
	public class TypedObjectListConverter : JsonConverter<List<object>>
	{
		public override List<object> Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
		{
			List<object> values = new List<object>();
			foreach (ModelFile value in JsonSerializer.Deserialize<List<ModelFile>>(ref reader, options))
			{
				values.Add(value.value.Deserialize(typeof(ProtobufMessage).Assembly.GetType(value.type, true), options));
			}
			return values;
		}

		public override void Write(Utf8JsonWriter writer, List<object> value, JsonSerializerOptions options)
		{
			throw new NotSupportedException();
		}
	}

	// A list of dynamic values that all hold the game's one message class for it (BoardMessage.cells): [ {...}, ... ].
	public class ObjectListConverter<V> : JsonConverter<List<object>>
	{
		public override List<object> Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
		{
			List<object> values = new List<object>();
			foreach (V value in JsonSerializer.Deserialize<List<V>>(ref reader, options))
			{
				values.Add(value);
			}
			return values;
		}

		public override void Write(Utf8JsonWriter writer, List<object> value, JsonSerializerOptions options)
		{
			throw new NotSupportedException();
		}
	}
}
