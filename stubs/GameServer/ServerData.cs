// Stand-in for the game server behind api.php: its data files, read into the client's message classes, and its protobuf serializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Belsavel.Core.Protobuf;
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
		private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions
		{
			IncludeFields = true,
			ReadCommentHandling = JsonCommentHandling.Skip,
			AllowTrailingCommas = true
		};

		private readonly string _dataDir;

		public ServerData(string dataDir)
		{
			_dataDir = dataDir;
			string settingsPath = Path.Combine(dataDir, "server.json");
			Settings = File.Exists(settingsPath) ? JsonSerializer.Deserialize<ServerSettings>(File.ReadAllText(settingsPath), _jsonOptions) : new ServerSettings();
			SystemModels = LoadModels("system");
			MaintenanceModels = LoadModels("maintenance");
		}

		public ServerSettings Settings { get; private set; }
		public Dictionary<string, ProtobufMessage> SystemModels { get; private set; }
		public Dictionary<string, ProtobufMessage> MaintenanceModels { get; private set; }

		public Dictionary<string, ProtobufMessage> LoadModels(string folder)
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
				ModelFile modelFile = JsonSerializer.Deserialize<ModelFile>(File.ReadAllText(file), _jsonOptions);
				Type type = typeof(ProtobufMessage).Assembly.GetType(modelFile.type);
				if (type == null)
				{
					Console.WriteLine("[server] " + folder + "/" + key + ": class " + modelFile.type + " is not in the build; not sent");
					continue;
				}

				models[key] = (ProtobufMessage)modelFile.value.Deserialize(type, _jsonOptions);
			}

			return models;
		}
	}

	// The server's own protobuf model, apart from the client's RuntimeTypeModel.Default, so that a server started in
	// the client's process neither depends on nor freezes the client's serializers.
	public static class Wire
	{
		public static readonly RuntimeTypeModel Model = CreateModel();

		public static byte[] Serialize(object message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				Model.Serialize(stream, message);
				return stream.ToArray();
			}
		}

		public static T Deserialize<T>(byte[] bytes)
		{
			using (MemoryStream stream = new MemoryStream(bytes ?? new byte[0]))
			{
				return (T)Model.Deserialize(stream, null, typeof(T));
			}
		}

		public static SelfDescribingProtobufMessage Describe(ProtobufMessage message)
		{
			SelfDescribingProtobufMessage described = new SelfDescribingProtobufMessage();
			described.type = message.GetType().FullName;
			described.data = Serialize(message);
			return described;
		}

		// The layouts that ProtobufTemplateManager gives the client's [ProtoContractTemplate] classes.
		private static RuntimeTypeModel CreateModel()
		{
			RuntimeTypeModel model = RuntimeTypeModel.Create();
			foreach (Type type in typeof(ProtobufMessage).Assembly.GetTypes())
			{
				object template = Array.Find(type.GetCustomAttributes(false), a => a.GetType().Name == "ProtoContractTemplate");
				if (template == null || type.BaseType == null)
				{
					continue;
				}

				bool isDynamic = (bool)template.GetType().GetProperty("IsDynamic").GetValue(template);
				Type baseType = type.BaseType;
				string baseName = baseType.IsGenericType ? baseType.GetGenericTypeDefinition().Name : baseType.Name;
				Type[] args = baseType.IsGenericType ? baseType.GetGenericArguments() : Type.EmptyTypes;
				MetaType metaType = model.Add(type, true);
				switch (baseName)
				{
					case "ProtobufDictionary`2":
						metaType.SetCallbacks("BeforeProtbufSerialize", string.Empty, string.Empty, "AfterProtobufDeserialize");
						metaType.AddField(1, "keys", args[0].MakeArrayType(), args[0].MakeArrayType()).OverwriteList = true;
						ValueMember values = metaType.AddField(2, "values", args[1].MakeArrayType(), args[1].MakeArrayType());
						values.OverwriteList = true;
						values.DynamicType = isDynamic;
						break;
					case "ProtobufList`1":
						ValueMember items = metaType.AddField(1, "values", args[0].MakeArrayType(), args[0].MakeArrayType());
						items.OverwriteList = true;
						items.DynamicType = isDynamic;
						break;
					case "ProtobufVertex`1":
						metaType.AddField(1, "x", args[0], args[0]);
						metaType.AddField(2, "y", args[0], args[0]);
						metaType.AddField(3, "z", args[0], args[0]);
						break;
				}
			}

			return model;
		}
	}
}
