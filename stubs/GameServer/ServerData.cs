// Stand-in for the game server behind api.php: its data files, read into the client's message classes, and its protobuf serializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using ProtoBuf;
using Belsavel.CellBoard;
using Belsavel.Game;
using Belsavel.Core.Initialization;
using Belsavel.Core.Protobuf;
using Belsavel.Items;
using Belsavel.Levels;
using Belsavel.Market;
using ProtoBuf.Meta;

namespace GameServer
{
	public class ServerSettings
	{
		public string systemDataVersion = "1";
		public string systemDataPatchId;
		public string contentCdnVersion;
		public string cdnVersion;
		public bool maintenance;
		public bool notices;
		public string maintenanceMessage = "The game is down for maintenance.";
	}

	// data/<folder>/<model key>.json: { "type": "<message class full name>", "value": { <its fields> } }
	public class ModelFile
	{
		public string type;
		public JsonElement value;
	}

	public class ServerData
	{
		public const string LevelsModelKey = "LevelDatas";
		private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions
		{
			IncludeFields = true,
			ReadCommentHandling = JsonCommentHandling.Skip,
			AllowTrailingCommas = true,
			Converters = { new JsonStringEnumConverter(), new PairListDictionaryConverter(), new TileMessageConverter(), new DynamicDictionaryConverter<LevelProgressDictionaryMessage, AppLevelProgressMessage>(),
				new DynamicDictionaryConverter<ItemDictionaryMessage, AppItemMessage>(), new DynamicDictionaryConverter<LevelsLeaderboardLevelMapMessage, LevelsLeaderboardLevelMessage>(),
				new TypedObjectListConverter() }
		};

		// data/cellboard: the city-builder's dynamic values are its own wrappers (its items, expansions, cells).
		private static readonly JsonSerializerOptions _cellBoardJsonOptions = CellBoardJsonOptions();

		private static JsonSerializerOptions CellBoardJsonOptions()
		{
			JsonSerializerOptions options = new JsonSerializerOptions(_jsonOptions);
			options.Converters.Insert(0, new DynamicDictionaryConverter<ItemDictionaryMessage, AppCellBoardItemMessage>());
			options.Converters.Insert(0, new DynamicDictionaryConverter<ExpansionDictionaryMessage, AppExpansionMessage>());
			options.Converters.Insert(0, new DynamicDictionaryConverter<CategorySlotDictionaryMessage, AppCategorySlotMessage>());
			options.Converters.Insert(0, new ObjectListConverter<AppCellMessage>());
			options.TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { IncludeNamedProtoMembers } };
			CellBoardCraftJson.AddConverters(options);
			CellBoardLootJson.AddConverters(options);
			return options;
		}

		// A private field the protobuf contract names (CellBoardItemMessage's parts, entities) is read under that name.
		private static void IncludeNamedProtoMembers(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object)
			{
				return;
			}
			foreach (FieldInfo field in info.Type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				ProtoMemberAttribute member = field.GetCustomAttribute<ProtoMemberAttribute>();
				if (member == null || string.IsNullOrEmpty(member.Name) || info.Properties.Any(p => p.Name == member.Name))
				{
					continue;
				}
				JsonPropertyInfo property = info.CreateJsonPropertyInfo(field.FieldType, member.Name);
				property.Get = field.GetValue;
				property.Set = field.SetValue;
				info.Properties.Add(property);
			}
		}

		private readonly string _dataDir;

		public ServerData(string dataDir)
		{
			_dataDir = dataDir;
			string settingsPath = Path.Combine(dataDir, "server.json");
			Settings = File.Exists(settingsPath) ? JsonSerializer.Deserialize<ServerSettings>(File.ReadAllText(settingsPath), _jsonOptions) : new ServerSettings();
			SystemModels = LoadModels("system");
			SystemModels[LevelsModelKey] = LoadLevels(Path.Combine(dataDir, "system", "levels"));
			MaintenanceModels = LoadModels("maintenance");
			NoticeModels = LoadModels("notices");
		}

		public ServerSettings Settings { get; private set; }
		public Dictionary<string, ProtobufMessage> SystemModels { get; private set; }
		public Dictionary<string, ProtobufMessage> MaintenanceModels { get; private set; }
		// data/notices: the notices sent at login when the server is started with them (--notices).
		public Dictionary<string, ProtobufMessage> NoticeModels { get; private set; }

		public Dictionary<string, ProtobufMessage> LoadModels(string folder)
		{
			return LoadModels(folder, _jsonOptions);
		}

		// data/cellboard/system and data/cellboard/user: the city-builder's models, sent at login once added (--cellboard).
		public Dictionary<string, ProtobufMessage> LoadCellBoardModels(string folder)
		{
			return LoadModels(Path.Combine("cellboard", folder), _cellBoardJsonOptions);
		}

		private Dictionary<string, ProtobufMessage> LoadModels(string folder, JsonSerializerOptions options)
		{
			Dictionary<string, ProtobufMessage> models = new Dictionary<string, ProtobufMessage>();
			string dir = Path.Combine(_dataDir, folder);
			if (!Directory.Exists(dir))
			{
				return models;
			}

			string[] files = Directory.GetFiles(dir, "*.json");
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				string key = Path.GetFileNameWithoutExtension(file);
				ModelFile modelFile = JsonSerializer.Deserialize<ModelFile>(File.ReadAllText(file), options);
				Type type = typeof(ProtobufMessage).Assembly.GetType(modelFile.type);
				if (type == null)
				{
					Console.WriteLine("[server] " + folder + "/" + key + ": class " + modelFile.type + " is not in the build; not sent");
					continue;
				}

				models[key] = (ProtobufMessage)modelFile.value.Deserialize(type, options);
			}

			return models;
		}

		// data/system/levels/<any name>.json: one AppLevelDataMessage each, its appLevel sent as appLevelRawMessage.
		public LevelDataDictionaryMessage LoadLevels(string dir)
		{
			LevelDataDictionaryMessage levels = new LevelDataDictionaryMessage();
			string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json") : new string[0];
			foreach (string file in files)
			{
				AppLevelDataMessage level = JsonSerializer.Deserialize<AppLevelDataMessage>(File.ReadAllText(file), _jsonOptions);
				level.appLevelRawMessage = Wire.Serialize(level.appLevel);
				level.appLevel = null;
				levels.data[level.levelData.levelId] = level;
			}

			return levels;
		}
	}

	// The client's serializers, set up as the client sets them up at start (SharedInit's static constructor).
	public static class Wire
	{
		static Wire()
		{
			RuntimeHelpers.RunClassConstructor(typeof(SharedInit).TypeHandle);
		}

		public static byte[] Serialize(object message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				RuntimeTypeModel.Default.Serialize(stream, message);
				return stream.ToArray();
			}
		}

		public static T Deserialize<T>(byte[] bytes)
		{
			using (MemoryStream stream = new MemoryStream(bytes ?? new byte[0]))
			{
				return (T)RuntimeTypeModel.Default.Deserialize(stream, null, typeof(T));
			}
		}

		public static T Contained<T>(SelfDescribingProtobufMessage message) where T : class
		{
			return message.GetContainedMessage() as T;
		}
	}
}
