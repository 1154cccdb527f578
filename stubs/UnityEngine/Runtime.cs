// Stand-in for Unity's runtime services: Application, Time, Debug, Screen, Input, PlayerPrefs and Caching.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		/// <summary>
		/// The data folder is a fixed folder under the system temp path in this stub, unlike Unity,
		/// which gives a platform-specific folder for each app.
		/// </summary>
		static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin");

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(_persistentDataPath);
				return _persistentDataPath;
			}
			internal set { _persistentDataPath = value; }
		}

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(persistentDataPath, "cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			// This stub always reports Android, unlike Unity, which reports the platform the
			// player actually runs on.
			get { return RuntimePlatform.Android; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static int loadedLevel
		{
			get { return Engine.LoadedLevel; }
		}

		public static string loadedLevelName
		{
			get { return Engine.LoadedLevelName; }
		}

		// Set by Quit; the host stops running frames when it sees it.
		internal static bool QuitRequested { get; set; }

		public static void OpenURL(string url)
		{
			// This stub only logs the URL and opens nothing, unlike Unity, which hands the URL to
			// the system to open.
			Debug.Log("Application.OpenURL " + url);
		}

		public static void Quit()
		{
			if (QuitRequested)
			{
				return;
			}
			QuitRequested = true;
			Engine.SendToAll("OnApplicationQuit", null);
		}

		// Loads the named scene at the end of this frame.
		public static void LoadLevel(string name)
		{
			Engine.RequestLoad(name, false);
		}

		public static void LoadLevel(int index)
		{
			LoadLevel(index >= 0 && index < Engine.SceneNames.Count ? Engine.SceneNames[index] : index.ToString());
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.RequestLoad(name, true);
		}

		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return Engine.Scenes.ContainsKey(levelName);
		}

		public static bool CanStreamedLevelBeLoaded(int levelIndex)
		{
			return levelIndex >= 0 && levelIndex < Engine.SceneNames.Count;
		}
	}

	// Game time advanced by Host.FrameStep each frame, so runs repeat.
	public static class Time
	{
		static float _timeScale = 1f;

		public static float time { get; private set; }

		public static float deltaTime { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float realtimeSinceStartup
		{
			// Here this is the sum of fixed frame steps from Advance, not wall-clock time as in
			// Unity, so it does not track real elapsed seconds.
			get { return unscaledTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return time; }
		}

		public static float smoothDeltaTime
		{
			// This gives the raw deltaTime with no smoothing, unlike Unity, which averages it over
			// recent frames.
			get { return deltaTime; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = Math.Max(0f, value); }
		}

		internal static float FrameStep { get; set; } = 1f / 30f;

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = FrameStep;
			unscaledTime += FrameStep;
			deltaTime = FrameStep * _timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			unscaledTime = 0f;
			unscaledDeltaTime = 0f;
			frameCount = 0;
			_timeScale = 1f;
		}
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	// Writes to standard output; safe from any thread.
	public static class Debug
	{
		static readonly object _lock = new object();

		public static bool isDebugBuild { get; internal set; }

		// Every line logged, with its type, for the host (e.g. tests counting errors).
		internal static event Action<string, LogType> Logged;

		internal static void ResetLogged()
		{
			Logged = null;
		}

		static void Write(LogType type, string text)
		{
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
			lock (_lock)
			{
				Console.Out.WriteLine(prefix + text);
				Console.Out.Flush();
			}
			Logged?.Invoke(text, type);
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Write(LogType.Log, Text(message));
		}

		public static void Log(object message, Object context)
		{
			Log(message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write(LogType.Log, string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, Text(message));
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Write(LogType.Warning, string.Format(format, args));
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, Text(message));
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Write(LogType.Error, string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.ToString());
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Write(LogType.Assert, "Assertion failed");
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				Write(LogType.Assert, Text(message));
			}
		}

		/// <summary>
		/// This stub draws nothing, unlike Unity, which draws the line in the Scene view. The same
		/// holds for DrawRay.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f)
		{
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed defaults in this stub, unlike Unity, which reports the real screen size
		/// and dpi. The host can set them through the internal setters.
		/// </summary>
		public static int width { get; internal set; } = 640;

		public static int height { get; internal set; } = 1136;

		public static float dpi { get; internal set; } = 326f;

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

		public static bool autorotateToPortrait { get; set; } = true;

		public static bool autorotateToPortraitUpsideDown { get; set; } = true;

		public static bool autorotateToLandscapeLeft { get; set; } = true;

		public static bool autorotateToLandscapeRight { get; set; } = true;

		public static int sleepTimeout { get; set; }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 rawPosition { get; set; }

		public Vector2 deltaPosition { get; set; }

		public float deltaTime { get; set; }

		public int tapCount { get; set; }

		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324
	}

	// Touches, mouse and keys as fed by the host (Host.TouchDown/Move/Up, Host.Key); finger 0 also drives the mouse.
	public static class Input
	{
		internal enum EventKind
		{
			Down,
			Move,
			Up,
			KeyDown,
			KeyUp
		}

		internal struct InputEvent
		{
			public EventKind Kind;
			public int Finger;
			public Vector2 Position;
			public KeyCode Key;
		}

		static readonly object _lock = new object();
		static readonly List<InputEvent> _events = new List<InputEvent>();
		static readonly SortedDictionary<int, Touch> _held = new SortedDictionary<int, Touch>();
		static Touch[] _touches = new Touch[0];
		static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();
		static Vector3 _mousePosition;
		static bool _mouseHeld;
		static bool _mouseDown;
		static bool _mouseUp;

		public static bool touchSupported
		{
			get { return true; }
		}

		public static bool multiTouchEnabled { get; set; } = true;

		public static bool simulateMouseWithTouches { get; set; } = true;

		public static int touchCount
		{
			get { return _touches.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])_touches.Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= _touches.Length)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return _touches[index];
		}

		public static Vector3 mousePosition
		{
			get { return _mousePosition; }
		}

		public static bool GetMouseButton(int button)
		{
			// Only button 0 is ever pressed here, because only finger 0 drives the mouse. Unity
			// also reports the right and middle buttons.
			return button == 0 && _mouseHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && _mouseDown;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && _mouseUp;
		}

		public static bool GetKey(KeyCode key)
		{
			return _keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return _keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return _keysUp.Contains(key);
		}

		public static bool anyKey
		{
			get { return _keys.Count > 0 || _mouseHeld; }
		}

		public static bool anyKeyDown
		{
			get { return _keysDown.Count > 0 || _mouseDown; }
		}

		internal static void Enqueue(InputEvent e)
		{
			lock (_lock)
			{
				_events.Add(e);
			}
		}

		// Applies queued events, at most one per finger (or key) per frame, so a tap spans two frames.
		internal static void BeginFrame()
		{
			_keysDown.Clear();
			_keysUp.Clear();
			_mouseDown = false;
			_mouseUp = false;
			foreach (int finger in _held.Keys.ToArray())
			{
				Touch t = _held[finger];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					_held.Remove(finger);
					continue;
				}
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				_held[finger] = t;
			}
			List<InputEvent> now = new List<InputEvent>();
			lock (_lock)
			{
				HashSet<int> fingers = new HashSet<int>();
				HashSet<KeyCode> keys = new HashSet<KeyCode>();
				for (int i = 0; i < _events.Count; i++)
				{
					InputEvent e = _events[i];
					bool key = e.Kind == EventKind.KeyDown || e.Kind == EventKind.KeyUp;
					if (key ? !keys.Add(e.Key) : !fingers.Add(e.Finger))
					{
						if (key)
						{
							continue;
						}
						break;
					}
					now.Add(e);
					_events.RemoveAt(i);
					i--;
				}
			}
			foreach (InputEvent e in now)
			{
				Apply(e);
			}
			_touches = _held.Values.ToArray();
		}

		static void Apply(InputEvent e)
		{
			Touch t;
			switch (e.Kind)
			{
				case EventKind.KeyDown:
					_keys.Add(e.Key);
					_keysDown.Add(e.Key);
					return;
				case EventKind.KeyUp:
					_keys.Remove(e.Key);
					_keysUp.Add(e.Key);
					return;
				case EventKind.Down:
					t = new Touch { fingerId = e.Finger, position = e.Position, rawPosition = e.Position, phase = TouchPhase.Began, tapCount = 1, deltaTime = Time.unscaledDeltaTime };
					break;
				default:
					if (!_held.TryGetValue(e.Finger, out t))
					{
						return;
					}
					t.deltaPosition = e.Position - t.position;
					t.position = e.Position;
					t.deltaTime = Time.unscaledDeltaTime;
					t.phase = e.Kind == EventKind.Move ? TouchPhase.Moved : TouchPhase.Ended;
					break;
			}
			_held[e.Finger] = t;
			if (e.Finger == 0)
			{
				_mousePosition = new Vector3(e.Position.x, e.Position.y, 0f);
				if (e.Kind == EventKind.Down)
				{
					_mouseHeld = true;
					_mouseDown = true;
				}
				else if (e.Kind == EventKind.Up)
				{
					_mouseHeld = false;
					_mouseUp = true;
				}
			}
		}

		// Whether events wait to be applied in later frames.
		internal static bool HasPending
		{
			get
			{
				lock (_lock)
				{
					return _events.Count > 0;
				}
			}
		}

		internal static void Reset()
		{
			lock (_lock)
			{
				_events.Clear();
			}
			_held.Clear();
			_touches = new Touch[0];
			_keys.Clear();
			_keysDown.Clear();
			_keysUp.Clear();
			_mouseHeld = false;
			_mouseDown = false;
			_mouseUp = false;
			_mousePosition = Vector3.zero;
		}
	}

	// Kept as JSON in Application.persistentDataPath/PlayerPrefs.json, written on every change.
	public static class PlayerPrefs
	{
		static readonly object _lock = new object();
		static Dictionary<string, string> _values;
		static string _loadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				string path = FilePath;
				if (_values == null || _loadedFrom != path)
				{
					_loadedFrom = path;
					_values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>() : new Dictionary<string, string>();
				}
				return _values;
			}
		}

		/// <summary>
		/// Each change rewrites the whole JSON file at once, unlike Unity, which keeps changes in
		/// memory until Save or quit and stores them in a platform-specific store.
		/// </summary>
		static void Set(string key, string value)
		{
			lock (_lock)
			{
				Values[key] = value;
				Write();
			}
		}

		static string Get(string key, char kind)
		{
			lock (_lock)
			{
				string raw;
				return Values.TryGetValue(key, out raw) && raw.Length > 1 && raw[0] == kind ? raw.Substring(2) : null;
			}
		}

		static void Write()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static void SetString(string key, string value)
		{
			Set(key, "s:" + (value ?? ""));
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, 'i');
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get(key, 'f');
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, 's') ?? defaultValue;
		}

		public static bool HasKey(string key)
		{
			lock (_lock)
			{
				return Values.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			lock (_lock)
			{
				if (Values.Remove(key))
				{
					Write();
				}
			}
		}

		public static void DeleteAll()
		{
			lock (_lock)
			{
				Values.Clear();
				Write();
			}
		}

		public static void Save()
		{
			lock (_lock)
			{
				Values.GetHashCode();
				Write();
			}
		}

		internal static void Reset()
		{
			lock (_lock)
			{
				_values = null;
				_loadedFrom = null;
			}
		}
	}

	public static class Caching
	{
		public static bool IsVersionCached(string url, int version)
		{
			return WWW.IsCached(url, version.ToString());
		}

		public static bool IsVersionCached(string url, Hash128 hash)
		{
			return WWW.IsCached(url, hash.ToString());
		}

		public static bool CleanCache()
		{
			return WWW.CleanCache();
		}
	}
}
