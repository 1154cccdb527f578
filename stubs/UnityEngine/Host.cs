// The host side of the Unity stand-in: what the console player (and tests) use to build scenes and prefabs, run frames and feed input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Host
	{
		// Registers a scene builder: it creates the scene's GameObjects; Awake/OnEnable run after it returns.
		public static void RegisterScene(string name, Action build)
		{
			if (!Engine.Scenes.ContainsKey(name))
			{
				Engine.SceneNames.Add(name);
			}
			Engine.Scenes[name] = build;
		}

		// Loads a registered scene now, like Application.LoadLevel but without waiting for the end of a frame.
		public static void LoadScene(string name)
		{
			Engine.LoadScene(name, false);
		}

		// Adds a registered scene to the current one now, like Application.LoadLevelAdditive.
		public static void LoadSceneAdditive(string name)
		{
			Engine.LoadScene(name, true);
		}

		// Name of the scene last loaded (not additively).
		public static string CurrentScene
		{
			get { return Engine.LoadedLevelName; }
		}

		// Registers a Resources prefab: the builder runs on first Resources.Load; its objects get no Awake/Start/Update, only their Instantiate copies do.
		public static void RegisterPrefab(string resourcesPath, Func<GameObject> build)
		{
			Resources.RegisterPrefab(resourcesPath, build);
		}

		// Registers any other asset (TextAsset, Sprite, RuntimeAnimatorController...) for Resources.Load at that path.
		public static void RegisterAsset(string resourcesPath, Object asset)
		{
			Resources.RegisterAsset(resourcesPath, asset);
		}

		// Builds a stand-alone prefab template (not tied to a Resources path), e.g. for a serialized prefab field.
		public static GameObject BuildPrefab(Func<GameObject> build)
		{
			return Engine.BuildPrefab(build);
		}

		// Folder whose files (path + .txt/.bytes/.json/...) Resources.Load returns as TextAssets.
		public static void SetResourcesFolder(string folder)
		{
			Resources.Folder = folder;
		}

		// Sets Application.persistentDataPath (PlayerPrefs, caches); default is a folder in the temp dir.
		public static void SetPersistentDataPath(string path)
		{
			Application.persistentDataPath = path;
			PlayerPrefs.Reset();
		}

		// Screen size in pixels (default 640x1136).
		public static void SetScreenSize(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		// Value of Debug.isDebugBuild (default false).
		public static bool IsDebugBuild
		{
			get { return Debug.isDebugBuild; }
			set { Debug.isDebugBuild = value; }
		}

		// Seconds of game time per frame (default 1/30).
		public static float FrameStep
		{
			get { return Time.FrameStep; }
			set { Time.FrameStep = value; }
		}

		// Runs one frame: main-thread queue, Start, FixedUpdate, Update, Invoke, coroutines, animators, LateUpdate, end-of-frame destruction and scene loads.
		public static void Frame()
		{
			Engine.Frame();
		}

		// Runs n frames.
		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Engine.Frame();
			}
		}

		// Runs frames until the given game seconds have passed (unscaled).
		public static void Wait(float seconds)
		{
			float end = Time.unscaledTime + seconds;
			while (Time.unscaledTime < end - 1e-4f)
			{
				Engine.Frame();
			}
		}

		// Runs frames until the condition holds or maxFrames ran; returns whether it holds.
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				Engine.Frame();
			}
			return condition();
		}

		// Queues an action to run on the main thread at the start of the next frame; safe from any thread.
		public static void RunOnMainThread(Action action)
		{
			Engine.MainThreadQueue.Enqueue(action);
		}

		// Sends OnApplicationPause(paused) and OnApplicationFocus(!paused) to every active behaviour.
		public static void Pause(bool paused)
		{
			Engine.SendToAll("OnApplicationPause", paused);
			Engine.SendToAll("OnApplicationFocus", !paused);
		}

		// True once the game called Application.Quit.
		public static bool QuitRequested
		{
			get { return Application.QuitRequested; }
		}

		// Every live scene GameObject (active or not), in creation order; prefab templates are not included.
		public static IList<GameObject> Objects
		{
			get { return Engine.LiveObjects().ToList(); }
		}

		// The live scene root objects, in creation order.
		public static IList<GameObject> Roots
		{
			get { return Engine.LiveObjects().Where(g => g.transform.parent == null).ToList(); }
		}

		// Puts a finger down at a screen position (pixels, origin bottom-left); finger 0 also drives the mouse.
		public static void TouchDown(Vector2 screenPos, int finger = 0)
		{
			Input.Enqueue(new Input.InputEvent { Kind = Input.EventKind.Down, Finger = finger, Position = screenPos });
		}

		// Moves a finger that is down.
		public static void TouchMove(Vector2 screenPos, int finger = 0)
		{
			Input.Enqueue(new Input.InputEvent { Kind = Input.EventKind.Move, Finger = finger, Position = screenPos });
		}

		// Lifts a finger.
		public static void TouchUp(Vector2 screenPos, int finger = 0)
		{
			Input.Enqueue(new Input.InputEvent { Kind = Input.EventKind.Up, Finger = finger, Position = screenPos });
		}

		// A tap: down in the next frame, up in the one after.
		public static void Touch(Vector2 screenPos)
		{
			TouchDown(screenPos);
			TouchUp(screenPos);
		}

		// Mouse button 0 down (same as finger 0).
		public static void MouseDown(Vector2 screenPos)
		{
			TouchDown(screenPos);
		}

		// Mouse moved while the button is down (same as finger 0).
		public static void MouseMove(Vector2 screenPos)
		{
			TouchMove(screenPos);
		}

		// Mouse button 0 up (same as finger 0).
		public static void MouseUp(Vector2 screenPos)
		{
			TouchUp(screenPos);
		}

		// A key press: down in the next frame, up in the one after (KeyCode.Escape is Android's back key).
		public static void Key(KeyCode key)
		{
			Input.Enqueue(new Input.InputEvent { Kind = Input.EventKind.KeyDown, Key = key });
			Input.Enqueue(new Input.InputEvent { Kind = Input.EventKind.KeyUp, Key = key });
		}

		// Whether input events still wait for frames to apply them.
		public static bool InputPending
		{
			get { return Input.HasPending; }
		}

		// What EventSystem.IsPointerOverGameObject answers.
		public static bool PointerOverUI
		{
			get { return EventSystem.PointerOverUI; }
			set { EventSystem.PointerOverUI = value; }
		}

		// Clicks a UI object as a tap would: pointer down, up and click handlers on the object (or its nearest handling parent).
		public static void Click(GameObject target)
		{
			Click(target, Vector2.zero);
		}

		// Clicks a UI object with the pointer at a screen position.
		public static void Click(GameObject target, Vector2 screenPos)
		{
			PointerEventData data = new PointerEventData(EventSystem.current) { position = screenPos, pressPosition = screenPos, clickCount = 1, eligibleForClick = true };
			data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
		}

		// Adds an inspector-style ("persistent") listener: Instantiate copies it, pointing at the copy of target.
		public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string methodName, object argument = null)
		{
			unityEvent.AddPersistent(target, methodName, argument);
		}

		// Adds an animator state with its behaviour templates (each Animator gets its own copies); the first state added is the default.
		public static void AddAnimatorState(RuntimeAnimatorController controller, string stateName, params StateMachineBehaviour[] behaviours)
		{
			controller.States.Add(new RuntimeAnimatorController.State { Name = stateName, Behaviours = behaviours ?? new StateMachineBehaviour[0] });
		}

		// Same, on the animator's own controller (made if it has none).
		public static void AddAnimatorState(Animator animator, string stateName, params StateMachineBehaviour[] behaviours)
		{
			if (animator.runtimeAnimatorController == null)
			{
				animator.runtimeAnimatorController = new RuntimeAnimatorController { name = animator.name };
			}
			AddAnimatorState(animator.runtimeAnimatorController, stateName, behaviours);
			animator.ControllerChanged();
		}

		// Adds a transition taken when a trigger (value null) is set, or when a bool/int/float parameter equals value (or meets it, a Predicate<object> such as Unity's NotEqual); from null means any state.
		public static void AddAnimatorTransition(RuntimeAnimatorController controller, string fromState, string toState, string parameter, object value = null)
		{
			controller.Transitions.Add(new RuntimeAnimatorController.Transition { From = fromState, To = toState, Parameter = parameter, Value = value });
		}

		// Sets the length in seconds of a state (for AnimatorStateInfo.normalizedTime; default 1).
		public static void SetAnimatorStateLength(RuntimeAnimatorController controller, string stateName, float seconds)
		{
			foreach (RuntimeAnimatorController.State s in controller.States.Where(s => s.Name == stateName))
			{
				s.Length = seconds;
			}
		}

		// For tests: destroys every object, forgets scenes, prefabs and assets, resets time, input, random seed, PlayerPrefs cache and statics.
		public static void Reset()
		{
			Engine.Reset();
			Resources.Reset();
			Time.Reset();
			Time.FrameStep = 1f / 30f;
			Input.Reset();
			Random.InitState(0);
			PlayerPrefs.Reset();
			EventSystem.ResetStatics();
			Application.QuitRequested = false;
			Application.targetFrameRate = -1;
			Debug.ResetLogged();
		}

		// Raised for every Debug.Log* line with its type; any thread.
		public static event Action<string, LogType> Logged
		{
			add { Debug.Logged += value; }
			remove { Debug.Logged -= value; }
		}
	}
}
