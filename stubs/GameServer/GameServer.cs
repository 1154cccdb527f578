// Stand-in for the game server behind api.php: answers the client's protobuf requests over HTTP on its own thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Belsavel.Core.API;
using Belsavel.Core.GameContext;
using Belsavel.Core.Protobuf;
using Belsavel.Shop;

namespace GameServer
{
	public class GameServer
	{
		public const int DefaultPort = 8888;
		public const int SyncErrorCode = 409;
		public const int MaintenanceErrorCode = 503;
		public const int BadRequestCode = 400;

		private readonly ServerData _data;
		private readonly int _port;
		private readonly object _lock = new object();
		private HttpListener _listener;
		private Thread _thread;

		public GameServer(string dataDir, int port)
		{
			_data = new ServerData(dataDir);
			_port = port;
			Maintenance = _data.Settings.maintenance;
			Notices = _data.Settings.notices;
			MaintenanceMessage = _data.Settings.maintenanceMessage;
			User = new UserState(_data.LoadModels("user"), _data.SystemModels);
			User.FacebookModels = _data.LoadModels("facebook");
			Content = new ContentServer(dataDir, _data, () => Log);
		}

		public GameServer() : this(DefaultDataDir, DefaultPort)
		{
		}

		// data/promotions/<model key>.json: the cross-promotion models (PromotionAds), sent at login only once added (--promotions).
		public void AddPromotions()
		{
			foreach (KeyValuePair<string, ProtobufMessage> model in _data.LoadModels("promotions"))
			{
				User.Models[model.Key] = model.Value;
			}
		}

		// data/cellboard: the city-builder's models (its items, expansions, storage types, CTAs and crafts in place of the match-3 game's items; the user's board), sent at login once added (--cellboard).
		public void AddCellBoard()
		{
			foreach (KeyValuePair<string, ProtobufMessage> model in _data.LoadCellBoardModels("system"))
			{
				_data.SystemModels[model.Key] = model.Value;
			}
			foreach (KeyValuePair<string, ProtobufMessage> model in _data.LoadCellBoardModels("user"))
			{
				User.Models[model.Key] = model.Value;
			}
		}

		// data/cellboard/grants: the scheduled item grants by level (ItemGrantSchedules) and the user's grants so far, sent at login once added (--grants).
		public void AddCellBoardGrants()
		{
			foreach (KeyValuePair<string, ProtobufMessage> model in _data.LoadCellBoardModels(Path.Combine("grants", "system")))
			{
				_data.SystemModels[model.Key] = model.Value;
			}
			foreach (KeyValuePair<string, ProtobufMessage> model in _data.LoadCellBoardModels(Path.Combine("grants", "user")))
			{
				User.Models[model.Key] = model.Value;
			}
		}

		public static string DefaultDataDir
		{
			get { return Path.Combine(AppContext.BaseDirectory, "data"); }
		}

		public string Url
		{
			get { return "http://127.0.0.1:" + _port + "/api.php"; }
		}

		public ServerSettings Settings
		{
			get { return _data.Settings; }
		}

		public TextWriter Log { get; set; } = Console.Out;

		public bool Maintenance { get; set; }
		public bool Notices { get; set; }
		public string MaintenanceMessage { get; set; }
		public UserState User { get; private set; }
		public ContentServer Content { get; private set; }

		public void Start()
		{
			_listener = new HttpListener();
			_listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
			_listener.Start();
			_thread = new Thread(Serve);
			_thread.IsBackground = true;
			_thread.Name = "GameServer";
			_thread.Start();
			Log.WriteLine("[server] listening on " + Url);
		}

		public void Stop()
		{
			if (_listener == null)
			{
				return;
			}

			_listener.Close();
			_thread.Join();
			_listener = null;
			Log.WriteLine("[server] stopped");
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}

				Respond(context);
			}
		}

		private void Respond(HttpListenerContext context)
		{
			try
			{
				if (Content.Serve(context))
				{
					return;
				}

				if (context.Request.Url.AbsolutePath != "/api.php")
				{
					context.Response.StatusCode = 404;
					context.Response.Close();
					return;
				}

				byte[] body;
				using (MemoryStream stream = new MemoryStream())
				{
					context.Request.InputStream.CopyTo(stream);
					body = stream.ToArray();
				}

				byte[] answer = Answer(body);
				context.Response.ContentType = "application/x-protobuf";
				context.Response.ContentLength64 = answer.Length;
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
			catch (Exception e)
			{
				Log.WriteLine("[server] " + e);
				context.Response.StatusCode = 500;
				context.Response.Close();
			}
		}

		// The serialized ResponseMessage for a serialized request.
		public byte[] Answer(byte[] body)
		{
			lock (_lock)
			{
				return Wire.Serialize(Handle(body));
			}
		}

		private ResponseMessage Handle(byte[] body)
		{
			RequestEnvelope envelope = null;
			try
			{
				envelope = Wire.Deserialize<RequestEnvelope>(body);
			}
			catch (Exception e)
			{
				Log.WriteLine("[server] unreadable request: " + e.Message);
			}

			RequestMessage request = envelope != null ? envelope.requestMessage : null;
			if (request == null || string.IsNullOrEmpty(request.method))
			{
				return Error("Malformed request", BadRequestCode, ErrorMessage.ErrorType.CallResultError);
			}

			SelfDescribingProtobufMessage[] changeEvents = request.changeEvents ?? new SelfDescribingProtobufMessage[0];
			Log.WriteLine("[server] " + request.method + " ct=" + (request.ct ?? "-") + " events=" + changeEvents.Length
				+ string.Concat(changeEvents.Select(e => " " + UserState.ShortName(e.type) + "@v" + UserState.VersionOf(e))));

			if (Maintenance)
			{
				Log.WriteLine("[server]   -> maintenance");
				return WithModels(Error(MaintenanceMessage, MaintenanceErrorCode, ErrorMessage.ErrorType.MaintenanceError), _data.MaintenanceModels);
			}

			string mismatch = User.CheckVersions(changeEvents) ?? DebugRefusals.Check(changeEvents);
			if (mismatch != null)
			{
				Log.WriteLine("[server]   -> sync error: " + mismatch);
				ResponseMessage syncError = Error("Sync error: " + mismatch, SyncErrorCode, ErrorMessage.ErrorType.CallResultError);
				syncError.gameContext = GameContext();
				return syncError;
			}

			HashSet<string> changedModels = new HashSet<string>();
			foreach (SelfDescribingProtobufMessage changeEvent in changeEvents)
			{
				Log.WriteLine("[server]   v" + UserState.VersionOf(changeEvent) + " " + UserState.ShortName(changeEvent.type) + ": " + User.Apply(changeEvent, changedModels));
			}

			ResponseMessage response = new ResponseMessage();
			if (request.method == "login")
			{
				LoginMessage login = Wire.Deserialize<LoginMessage>(body);
				Log.WriteLine("[server]   client sdv=" + (login != null ? login.systemDataVersion : "-") + ", server sdv=" + _data.Settings.systemDataVersion);
				string questsStarted = User.StartAvailableQuests();
				if (questsStarted != null)
				{
					Log.WriteLine("[server]   " + questsStarted);
				}
				response.gameContext = GameContext();
				WithModels(response, _data.SystemModels);
				WithModels(response, User.Models);
				if (Notices)
				{
					WithModels(response, _data.NoticeModels);
				}
			}
			else if (request.method == "unlockAllLevels")
			{
				Log.WriteLine("[server]   " + User.UnlockAllLevels());
				response.gameContext = GameContext();
				WithModels(response, User.Models.Where(m => m.Key == "UserInfo"));
			}
			else if (request.method == "facebookLogin")
			{
				Log.WriteLine("[server]   " + User.FacebookLogin(Wire.Deserialize<FacebookLoginMessage>(body)));
				response.gameContext = GameContext();
				WithModels(response, User.Models.Where(m => UserState.FacebookModelKeys.Contains(m.Key)));
			}
			else if (request.method == "facebookLogout")
			{
				Log.WriteLine("[server]   " + User.FacebookLogout());
				response.gameContext = GameContext();
				WithModels(response, User.Models.Where(m => UserState.FacebookModelKeys.Contains(m.Key)));
			}
			else if (request.method == "getNews" || request.method == "getGroupData" || request.method == "facebookUpdateGameFriends" || request.method == "getLeaderboard")
			{
				string key = request.method == "getNews" ? "News" : request.method == "getLeaderboard" ? "Leaderboard" : "FacebookFriendsPlayingGame";
				Log.WriteLine("[server]   " + User.Describe(key));
				response.gameContext = GameContext();
				WithModels(response, User.Models.Where(m => m.Key == key || changedModels.Contains(m.Key)));
			}
			else if (request.method == "processProtobufAndroidMarketTransactions")
			{
				GooglePlayTransactionMessage transaction = Wire.Deserialize<GooglePlayTransactionMessage>(body);
				string refusal = User.VerifyPurchase(transaction.id, transaction.data, transaction.signature, changedModels);
				Log.WriteLine("[server]   purchase of " + transaction.id + ": " + (refusal ?? "verified, gems " + User.UserInfo.favorAmount));
				if (refusal != null)
				{
					response = Error(refusal, BadRequestCode, ErrorMessage.ErrorType.CallResultError);
				}
				response.gameContext = GameContext();
				WithModels(response, User.Models.Where(m => changedModels.Contains(m.Key)));
			}
			else if (request.method == "applyChanges" || changeEvents.Length > 0)
			{
				response.gameContext = GameContext();
				WithModels(response, User.Models.Concat(_data.SystemModels).Where(m => changedModels.Contains(m.Key)));
			}

			Log.WriteLine("[server]   -> cev=" + User.ChangeEventVersion + (response.modelKeys != null ? " models: " + string.Join(", ", response.modelKeys) : ""));
			return response;
		}

		private byte[] GameContext()
		{
			GameContextMessage gameContext = new GameContextMessage();
			gameContext.SystemDataVersion = _data.Settings.systemDataVersion;
			gameContext.SystemDataPatchId = _data.Settings.systemDataPatchId;
			gameContext.contentCdnVersion = _data.Settings.contentCdnVersion;
			gameContext.cdnVersion = _data.Settings.cdnVersion;
			gameContext.ChangeEventVersion = User.ChangeEventVersion;
			return Wire.Serialize(gameContext);
		}

		private ResponseMessage WithModels(ResponseMessage response, IEnumerable<KeyValuePair<string, ProtobufMessage>> models)
		{
			List<string> keys = new List<string>(response.modelKeys ?? new string[0]);
			List<byte[]> values = new List<byte[]>(response.modelValues ?? new byte[0][]);
			foreach (KeyValuePair<string, ProtobufMessage> model in models)
			{
				if (model.Key == "UserInfo" && User.UserInfo != null)
				{
					User.UserInfo.serverTime = User.Now;
				}

				keys.Add(model.Key);
				values.Add(Wire.Serialize(new SelfDescribingProtobufMessage(model.Value)));
			}

			response.modelKeys = keys.Count > 0 ? keys.ToArray() : null;
			response.modelValues = values.Count > 0 ? values.ToArray() : null;
			return response;
		}

		private static ResponseMessage Error(string message, int code, ErrorMessage.ErrorType errorType)
		{
			ResponseMessage response = new ResponseMessage();
			response.ErrorMessage = new ErrorMessage(message, code, errorType);
			return response;
		}
	}
}
