// Stand-in for Unity's player loop: object registry, life-cycle calls, frames, destruction and scene loading.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Engine
	{
		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<GameObject> _pending = new List<GameObject>();
		static readonly List<Object> _destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> _timedDestroys = new List<KeyValuePair<float, Object>>();
		internal static readonly ConcurrentQueue<Action> MainThreadQueue = new ConcurrentQueue<Action>();
		internal static readonly List<string> SceneNames = new List<string>();
		internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		static int _buildingPrefab;
		static int _loadingScene;
		static string _pendingLoad;
		static bool _pendingAdditive;

		internal static bool BuildingPrefab
		{
			get { return _buildingPrefab > 0; }
		}

		internal static int LoadedLevel { get; private set; } = -1;

		internal static string LoadedLevelName { get; private set; } = "";

		internal static IEnumerable<GameObject> LiveObjects()
		{
			return _objects.Where(g => !g._destroyed).ToArray();
		}

		internal static void Register(GameObject go)
		{
			if (go._isPrefab)
			{
				return;
			}
			if (_loadingScene > 0)
			{
				_pending.Add(go);
				return;
			}
			go._live = true;
			_objects.Add(go);
		}

		// Registers a hierarchy made by Instantiate and runs Awake/OnEnable where it is active.
		internal static void Activate(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			Collect(root, all);
			foreach (GameObject go in all)
			{
				Register(go);
			}
			if (root.Running)
			{
				ActivateHierarchy(root);
			}
		}

		static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go._transform._children)
			{
				Collect(child._gameObject, into);
			}
		}

		internal static T BuildPrefab<T>(Func<T> build)
		{
			_buildingPrefab++;
			try
			{
				return build();
			}
			finally
			{
				_buildingPrefab--;
			}
		}

		internal static void ActivateHierarchy(GameObject go)
		{
			if (!go.Running)
			{
				return;
			}
			foreach (Component c in go._components.ToArray())
			{
				if (!go.Running)
				{
					return;
				}
				AwakeAndEnable(c);
			}
			foreach (Transform child in go._transform._children.ToArray())
			{
				ActivateHierarchy(child._gameObject);
			}
		}

		internal static void DeactivateHierarchy(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					mb.StopAllCoroutines();
					if (mb._enabledCalled)
					{
						mb._enabledCalled = false;
						Call(mb, "OnDisable");
					}
				}
				Animator animator = c as Animator;
				if (animator != null)
				{
					animator.Rebind();
				}
			}
			foreach (Transform child in go._transform._children.ToArray())
			{
				DeactivateHierarchy(child._gameObject);
			}
		}

		internal static void AwakeAndEnable(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb._destroyed)
			{
				return;
			}
			if (!mb._awoken)
			{
				mb._awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb._enabledCalled && !mb._destroyed && mb._gameObject.Running)
			{
				mb._enabledCalled = true;
				Call(mb, "OnEnable");
			}
		}

		internal static void Enable(Behaviour b)
		{
			AwakeAndEnable(b);
		}

		internal static void Disable(Behaviour b)
		{
			// as in Unity (keepAnimatorStateOnDisable off), a disabled animator (or one whose object is deactivated) starts again from its default state
			Animator animator = b as Animator;
			if (animator != null)
			{
				animator.Rebind();
			}
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb != null && mb._enabledCalled)
			{
				mb._enabledCalled = false;
				Call(mb, "OnDisable");
			}
		}

		// Calls a parameterless life-cycle method (Awake, Start, Update...) if the behaviour has one.
		internal static void Call(MonoBehaviour mb, string name)
		{
			if (Messages.Find(mb.GetType(), name).Any(m => m.GetParameters().Length == 0))
			{
				Messages.Invoke(mb, name, null);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (delay > 0f)
			{
				_timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
			}
			else if (!_destroyQueue.Contains(obj))
			{
				_destroyQueue.Add(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj._destroyed)
			{
				obj.DestroyInternal();
			}
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go._destroyed)
			{
				return;
			}
			if (go._transform._parent != null && !go._transform._parent._destroyed)
			{
				go._transform.SetParentSilently(null);
			}
			TearDown(go);
		}

		static void TearDown(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					mb.StopAllCoroutines();
					mb.CancelInvoke();
					if (mb._enabledCalled)
					{
						mb._enabledCalled = false;
						Call(mb, "OnDisable");
					}
				}
				(c as Animator)?.DestroyBehaviours();
			}
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb._awoken)
				{
					Call(mb, "OnDestroy");
				}
			}
			go._destroyed = true;
			foreach (Component c in go._components)
			{
				c._destroyed = true;
			}
			_objects.Remove(go);
			foreach (Transform child in go._transform._children.ToArray())
			{
				TearDown(child._gameObject);
			}
		}

		internal static void DestroyComponent(Component c)
		{
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.StopAllCoroutines();
				mb.CancelInvoke();
				if (mb._enabledCalled)
				{
					mb._enabledCalled = false;
					Call(mb, "OnDisable");
				}
				if (mb._awoken)
				{
					Call(mb, "OnDestroy");
				}
			}
			(c as Animator)?.DestroyBehaviours();
			c._destroyed = true;
			c._gameObject?.RemoveComponent(c);
		}

		static IEnumerable<MonoBehaviour> RunningBehaviours()
		{
			foreach (GameObject go in _objects.ToArray())
			{
				if (!go.Running)
				{
					continue;
				}
				foreach (Component c in go._components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb._destroyed && mb.enabled && mb._gameObject.Running)
					{
						yield return mb;
					}
				}
			}
		}

		static IEnumerable<MonoBehaviour> ActiveBehaviours()
		{
			foreach (GameObject go in _objects.ToArray())
			{
				foreach (Component c in go._components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb._destroyed && mb._gameObject.Running)
					{
						yield return mb;
					}
				}
			}
		}

		// Runs one frame of the player loop.
		internal static void Frame()
		{
			// Each frame here first waits, up to 30 seconds, for web requests still in flight;
			// Unity's player loop does not wait on them.
			WWW.AwaitInFlight(TimeSpan.FromSeconds(30));
			Time.Advance();
			Input.BeginFrame();
			Action action;
			while (MainThreadQueue.TryDequeue(out action))
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			foreach (KeyValuePair<float, Object> due in _timedDestroys.Where(d => d.Key <= Time.time).ToArray())
			{
				_timedDestroys.Remove(due);
				DestroyNow(due.Value);
			}
			foreach (MonoBehaviour mb in RunningBehaviours().ToArray())
			{
				if (!mb._started && mb.isActiveAndEnabled && !mb._destroyed)
				{
					mb._started = true;
					Call(mb, "Start");
				}
			}
			// FixedUpdate is called exactly once per frame here, after Start and before Update;
			// Unity calls it on its fixed timestep, so one frame can have no FixedUpdate or
			// several.
			foreach (MonoBehaviour mb in RunningBehaviours())
			{
				if (mb._started)
				{
					Call(mb, "FixedUpdate");
				}
			}
			foreach (MonoBehaviour mb in RunningBehaviours())
			{
				if (mb._started)
				{
					Call(mb, "Update");
				}
			}
			foreach (MonoBehaviour mb in ActiveBehaviours())
			{
				mb.RunInvocations();
			}
			StepCoroutines(false);
			foreach (GameObject go in _objects.ToArray())
			{
				if (!go.Running)
				{
					continue;
				}
				foreach (Component c in go._components.ToArray())
				{
					Animator animator = c as Animator;
					if (animator != null && animator.enabled && !animator._destroyed)
					{
						animator.Step();
					}
				}
			}
			foreach (MonoBehaviour mb in RunningBehaviours())
			{
				if (mb._started)
				{
					Call(mb, "LateUpdate");
				}
			}
			StepCoroutines(true);
			EndOfFrame();
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in ActiveBehaviours())
			{
				foreach (Coroutine co in mb._coroutines.ToArray())
				{
					if (co.Ready(endOfFrame))
					{
						co.Step();
					}
				}
			}
		}

		static void EndOfFrame()
		{
			while (_destroyQueue.Count > 0)
			{
				Object[] batch = _destroyQueue.ToArray();
				_destroyQueue.Clear();
				foreach (Object obj in batch)
				{
					DestroyNow(obj);
				}
			}
			if (_pendingLoad != null)
			{
				string name = _pendingLoad;
				_pendingLoad = null;
				LoadScene(name, _pendingAdditive);
			}
		}

		internal static void RequestLoad(string name, bool additive)
		{
			if (!Scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			_pendingLoad = name;
			_pendingAdditive = additive;
		}

		// Builds a registered scene now: clears the old one unless additive, then Awake, OnEnable and OnLevelWasLoaded.
		internal static void LoadScene(string name, bool additive)
		{
			Action build;
			if (!Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in _objects.Where(g => g._transform._parent == null && !g._dontDestroyOnLoad).ToArray())
				{
					DestroyGameObject(go);
				}
			}
			List<GameObject> built;
			_loadingScene++;
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				_loadingScene--;
				built = _pending.ToList();
				_pending.Clear();
			}
			foreach (GameObject go in built)
			{
				go._live = true;
				_objects.Add(go);
			}
			if (!additive)
			{
				LoadedLevel = SceneNames.IndexOf(name);
				LoadedLevelName = name;
			}
			foreach (GameObject go in built)
			{
				if (!go._destroyed)
				{
					ActivateHierarchy(go);
				}
			}
			if (!additive)
			{
				foreach (MonoBehaviour mb in ActiveBehaviours().ToArray())
				{
					if (Messages.Find(mb.GetType(), "OnLevelWasLoaded").Length > 0)
					{
						Messages.Invoke(mb, "OnLevelWasLoaded", LoadedLevel);
					}
				}
			}
		}

		// Sends a message with one argument to every active behaviour (OnApplicationPause, OnApplicationQuit...).
		internal static void SendToAll(string name, object value)
		{
			foreach (MonoBehaviour mb in ActiveBehaviours().ToArray())
			{
				if (!mb._destroyed && Messages.Find(mb.GetType(), name).Length > 0)
				{
					Messages.Invoke(mb, name, value);
				}
			}
		}

		internal static void Reset()
		{
			// what is made while tearing down (a singleton asked for by another's OnDestroy) goes too
			for (int pass = 0; pass < 3 && _objects.Count > 0; pass++)
			{
				foreach (GameObject go in _objects.Where(g => g._transform._parent == null).ToArray())
				{
					DestroyGameObject(go);
				}
			}
			_objects.Clear();
			_pending.Clear();
			_destroyQueue.Clear();
			_timedDestroys.Clear();
			Action ignored;
			while (MainThreadQueue.TryDequeue(out ignored))
			{
			}
			Scenes.Clear();
			SceneNames.Clear();
			_pendingLoad = null;
			_buildingPrefab = 0;
			_loadingScene = 0;
			LoadedLevel = -1;
			LoadedLevelName = "";
		}
	}
}
