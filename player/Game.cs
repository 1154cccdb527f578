// The Unity player's part: sets the engine stand-in up as the player would, points the game at the server and runs a person's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.GameContext;
using Belsavel.Core.Initialization;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Drives one run of the player: Start prepares the host, the data folder and the app config,
	/// hooks the traces and loads the boot scene; Run then handles one command line at a time and
	/// reports scene changes; Stop pauses the host, saves PlayerPrefs and unhooks the traces Start
	/// hooked.
	/// </summary>
	public class Game
	{
		// Unity shows its splash screen before the first scene loads.
		private const float SplashSeconds = 2f;
		/// <summary>
		/// Cap on the frames one wait command runs, e.g. wait 600 gets a frame step of at least 600
		/// / 3000 = 0.2 seconds.
		/// </summary>
		private const int WaitFrames = 3000;

		private readonly Options _options;
		private readonly TextWriter _out;
		/// <summary>
		/// Last scene name Run reported; after each command it is compared with Host.CurrentScene
		/// and printed only when it differs, so it starts null and the first command prints the
		/// scene Start loaded.
		/// </summary>
		private string _scene;

		public Game(Options options, TextWriter output)
		{
			_options = options;
			_out = output;
		}

		/// <summary>
		/// Order matters: the host is reset and the data path set before the config is read from
		/// defaults or PlayerPrefs, and the trace handlers are attached before the boot scene loads
		/// so its start-up events are printed.
		/// </summary>
		public void Start()
		{
			Host.Reset();
			// Wait adds to timeSkew, so clearing it here starts the game clock with no skew left
			// from an earlier run.
			TimeUtils.timeSkew = 0;
			Host.IsDebugBuild = true;
			// With Fresh the whole data folder and its contents are deleted so no saved state
			// remains; CreateDirectory then makes it again and does nothing when it already
			// exists.
			if (_options.Fresh && Directory.Exists(_options.DataPath))
			{
				Directory.Delete(_options.DataPath, true);
			}
			Directory.CreateDirectory(_options.DataPath);
			Host.SetPersistentDataPath(_options.DataPath);
			AppConfigFieldsMessage appConfig = new AppConfigFieldsMessage();
			appConfig.InitializeWithDefaultsOrCustom();
			// The server URL is written only when no custom fields are saved or the saved
			// environment is already LOCAL; a saved config for another environment is kept as it
			// is.
			if (string.IsNullOrEmpty(appConfig.GetCustomSerializedFields()) || appConfig.environment == AppConfig.BuildEnvironment.LOCAL)
			{
				appConfig.environment = AppConfig.BuildEnvironment.LOCAL;
				appConfig.customConnectUrl = _options.Server;
				appConfig.SaveToPlayerPrefs();
			}
			Scenes.Register(_options);
			Trace(true);
			Host.Wait(SplashSeconds);
			Host.LoadScene(Scenes.BootScene);
		}

		// Prints what the game's start-up raises, as a player's log would show it.
		private void Trace(bool on)
		{
			if (on)
			{
				StormAPI.OnAPIRequestSuccess += TraceSuccess;
				StormAPI.OnAPIRequestError += TraceError;
				GameContextController.OnGameContextUpdated += TraceGameContext;
				SharedInit.OnSharedInitFinished += TraceSharedInitFinished;
				SharedInit.OnAdvancedToGame += TraceAdvancedToGame;
			}
			else
			{
				StormAPI.OnAPIRequestSuccess -= TraceSuccess;
				StormAPI.OnAPIRequestError -= TraceError;
				GameContextController.OnGameContextUpdated -= TraceGameContext;
				SharedInit.OnSharedInitFinished -= TraceSharedInitFinished;
				SharedInit.OnAdvancedToGame -= TraceAdvancedToGame;
			}
		}

		private void TraceSuccess(IAPIRequest request, ResponseMessage response)
		{
			_out.WriteLine("player: " + request.RequestMessage.method + " answered");
		}

		private void TraceError(IAPIRequest request, ResponseMessage response)
		{
			_out.WriteLine("player: " + request.RequestMessage.method + " failed: " + response.ErrorMessage.code + ": " + response.ErrorMessage.message);
		}

		private void TraceGameContext(Dictionary<string, object> keys)
		{
			_out.WriteLine("player: game context updated: " + string.Join(", ", keys.Keys));
			// Prints the user's figures only when this update includes the UserInfo key and the
			// model is available; the gems figure is FavorAmount.
			if (keys.ContainsKey("UserInfo") && UserInfo.IsAvailable())
			{
				_out.WriteLine("player: UserInfo level " + UserInfo.Instance.Level + ", cash " + UserInfo.Instance.Cash + ", gems " + UserInfo.Instance.FavorAmount);
			}
		}

		private void TraceSharedInitFinished()
		{
			_out.WriteLine("player: SharedInit.OnSharedInitFinished");
		}

		private void TraceAdvancedToGame()
		{
			_out.WriteLine("player: advanced to game");
		}

		/// <summary>
		/// Trace(false) removes the handlers this instance added in Start, so a later Start does
		/// not print each event twice.
		/// </summary>
		public void Stop()
		{
			Host.Pause(true);
			PlayerPrefs.Save();
			Trace(false);
		}

		// Runs one command line; false on quit.
		public bool Run(string line)
		{
			// Null separators split on whitespace and RemoveEmptyEntries drops runs of it, so a
			// blank line gives no words and is skipped like a line starting with #.
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				return true;
			}
			switch (words[0])
			{
			case "frames":
				// Arguments are read without checks: a missing word throws from the index and a
				// non-number from Parse, and Run does not catch either.
				Host.Frames(int.Parse(words[1]));
				break;
			case "wait":
				// Invariant culture makes the dot the decimal mark whatever the machine's locale.
				Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "touch":
				Host.Touch(Point(words, 1));
				Settle();
				break;
			case "drag":
				// HOLD is the optional sixth word; without it the finger lifts as soon as the move
				// ends.
				Drag(Point(words, 1), Point(words, 3), words.Length > 5 ? float.Parse(words[5], CultureInfo.InvariantCulture) : 0f);
				break;
			case "pinch":
				Pinch(Point(words, 1), float.Parse(words[3], CultureInfo.InvariantCulture));
				break;
			case "swap":
				// Screen.SlotPoint gives null where no board slot is, and then nothing is dragged.
				Vector2? from = Screen.SlotPoint(int.Parse(words[1]), int.Parse(words[2]));
				Vector2? to = Screen.SlotPoint(int.Parse(words[3]), int.Parse(words[4]));
				if (from == null || to == null)
				{
					_out.WriteLine("no board slot there");
					break;
				}
				Drag(from.Value, to.Value);
				break;
			case "click":
				Click(string.Join(" ", words.Skip(1)));
				break;
			case "back":
				Host.Key(KeyCode.Escape);
				Settle();
				break;
			case "look":
				_out.Write(Screen.Look());
				break;
			case "quit":
				return false;
			default:
				_out.WriteLine("commands: frames N, wait SECONDS, touch X Y, drag X1 Y1 X2 Y2 [HOLD], pinch X Y FACTOR, swap C1 R1 C2 R2, click NAME, back, look, quit");
				break;
			}
			if (Host.CurrentScene != _scene)
			{
				_scene = Host.CurrentScene;
				_out.WriteLine("player: scene " + _scene);
			}
			// A command can make the game ask to quit, which ends the session as quit does.
			return !Host.QuitRequested;
		}

		// A long wait runs in coarser frames, at most WaitFrames of them. The device's clock, which the game reads through TimeUtils, moves on with each frame's game time.
		private static void Wait(float seconds)
		{
			float step = Host.FrameStep;
			// Widens the frame step so the wait takes at most WaitFrames frames, e.g. 60 seconds
			// gives max(step, 0.02); the old step is put back after the loop.
			Host.FrameStep = Math.Max(step, seconds / WaitFrames);
			long start = TimeUtils.Now;
			float begin = Time.unscaledTime;
			// The 1e-4 tolerance keeps float error from running an extra frame when the last step
			// lands just short of the end.
			while (Time.unscaledTime < begin + seconds - 1e-4f)
			{
				// Before each frame the skew moves TimeUtils.Now up to start plus the game time
				// this frame will reach, capped at seconds and cut to whole units by the long
				// cast; Max(0, …) never moves it back. The extra 1e-3 keeps a whole unit just
				// reached from being cut one lower. E.g. seconds 2.5 with step 0.2: the first
				// frame targets start + 0, and the clock ends at start + 2.
				TimeUtils.timeSkew += Math.Max(0, start + (long)Math.Min(seconds, Time.unscaledTime + Host.FrameStep - begin + 1e-3f) - TimeUtils.Now);
				Host.Frame();
			}
			Host.FrameStep = step;
		}

		private static Vector2 Point(string[] words, int index)
		{
			// Reads the words at index and index + 1 as X then Y, e.g. touch 100 200 gives (100,
			// 200).
			return new Vector2(float.Parse(words[index], CultureInfo.InvariantCulture), float.Parse(words[index + 1], CultureInfo.InvariantCulture));
		}

		private static void Drag(Vector2 from, Vector2 to, float hold = 0f)
		{
			Host.TouchDown(from);
			Host.Frame();
			// The finger moves toward the target in five equal steps, 20% to 100%, with a frame
			// after each, then waits HOLD seconds before lifting at the target.
			for (int i = 1; i <= 5; i++)
			{
				Host.TouchMove(Vector2.Lerp(from, to, i / 5f));
				Host.Frame();
			}
			Host.Wait(hold);
			Host.TouchUp(to);
			Settle();
		}

		// Two fingers 100 pixels apart around the point, spread (or closed) to FACTOR times that.
		private static void Pinch(Vector2 centre, float factor)
		{
			Vector2 half = new Vector2(50f, 0f);
			Host.TouchDown(centre - half, 0);
			Host.TouchDown(centre + half, 1);
			Host.Frame();
			for (int i = 1; i <= 5; i++)
			{
				// The half spacing scales from 1 to FACTOR over five steps; e.g. factor 2 takes
				// the fingers from centre ±50 to ±100, factor 0.5 to ±25.
				Vector2 spread = half * Mathf.Lerp(1f, factor, i / 5f);
				Host.TouchMove(centre - spread, 0);
				Host.TouchMove(centre + spread, 1);
				Host.Frame();
			}
			Host.TouchUp(centre - half * factor, 0);
			Host.TouchUp(centre + half * factor, 1);
			Settle();
		}

		private static void Settle()
		{
			// Lets the host take up queued input, with 10 as RunUntil's limit, then runs one more
			// frame.
			Host.RunUntil(() => !Host.InputPending, 10);
			Host.Frame();
		}

		private void Click(string name)
		{
			// Only a button that Screen.FindButton returns is clicked; otherwise a message is
			// printed and no frame runs.
			UnityEngine.UI.Selectable button = Screen.FindButton(name);
			if (button == null)
			{
				_out.WriteLine("no shown button named " + name);
				return;
			}
			Host.Click(button.gameObject);
			Host.Frame();
		}
	}
}
