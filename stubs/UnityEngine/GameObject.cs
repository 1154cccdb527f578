// Stand-in for Unity's GameObject, Component and Behaviour: components, activation, tags, find and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> _components = new List<Component>();
		[NonSerialized] internal Transform _transform;
		[NonSerialized] internal bool _activeSelf = true;
		[NonSerialized] internal bool _isPrefab;
		[NonSerialized] internal bool _live;
		[NonSerialized] internal bool _dontDestroyOnLoad;
		string _tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			Init(name, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform), Engine.BuildingPrefab);
			Engine.Register(this);
			foreach (Type t in components)
			{
				if (t != typeof(Transform) && t != typeof(RectTransform))
				{
					AddComponent(t);
				}
			}
		}

		GameObject(bool suspended)
		{
		}

		void Init(string name, Type transformType, bool prefab)
		{
			this.name = name;
			_isPrefab = prefab;
			_transform = (Transform)Activator.CreateInstance(transformType, true);
			_transform._gameObject = this;
			_components.Add(_transform);
		}

		// Makes a GameObject that the caller fills before Engine.Activate runs its life cycle.
		internal static GameObject CreateSuspended(string name, Type transformType, bool prefab)
		{
			GameObject go = new GameObject(true);
			go.Init(name, transformType, prefab);
			return go;
		}

		internal void AttachSuspended(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return _transform; }
		}

		/// <summary>
		/// Any integer is stored here; Unity accepts only layers 0 to 31 and logs an error for any
		/// other value.
		/// </summary>
		public int layer { get; set; }

		public bool isStatic { get; set; }

		public string tag
		{
			get { return _tag; }
			// Any string is accepted, and null or empty becomes "Untagged"; Unity throws when the
			// tag is not defined in the project's tag list.
			set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t._parent)
				{
					if (!t._gameObject._activeSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		// Whether the life cycle (Awake, OnEnable, Update...) runs for this object's components now.
		internal bool Running
		{
			get { return _live && !_destroyed && activeInHierarchy; }
		}

		public bool CompareTag(string tag)
		{
			// This is plain string equality, so a tag that is not defined just gives false here;
			// Unity logs an error for an undefined tag.
			return _tag == tag;
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
			{
				return;
			}
			bool wasRunning = Running;
			_activeSelf = value;
			bool running = Running;
			if (!wasRunning && running)
			{
				Engine.ActivateHierarchy(this);
			}
			else if (wasRunning && !running)
			{
				Engine.DeactivateHierarchy(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform))
			{
				return _transform as RectTransform ?? SwapToRectTransform();
			}
			if (componentType == typeof(Transform))
			{
				return _transform;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (t != null && GetComponent(t) == null && !t.IsAbstract && !t.IsInterface && t != typeof(Collider) && t != typeof(Renderer) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Component))
					{
						AddComponent(t);
					}
				}
			}
			Component c = (Component)Cloner.NewInstance(componentType);
			c._gameObject = this;
			_components.Add(c);
			if (Running)
			{
				Engine.AwakeAndEnable(c);
			}
			return c;
		}

		RectTransform SwapToRectTransform()
		{
			RectTransform rt = new RectTransform();
			rt._gameObject = this;
			rt.CopyLocal(_transform);
			rt._parent = _transform._parent;
			if (rt._parent != null)
			{
				int index = rt._parent._children.IndexOf(_transform);
				rt._parent._children[index] = rt;
			}
			foreach (Transform child in _transform._children)
			{
				child._parent = rt;
				rt._children.Add(child);
			}
			_transform._children.Clear();
			_components[_components.IndexOf(_transform)] = rt;
			_transform._destroyed = true;
			_transform = rt;
			return rt;
		}

		internal void RemoveComponent(Component c)
		{
			_components.Remove(c);
		}

		static bool Matches(Component c, Type type)
		{
			return !c._destroyed && type.IsInstanceOfType(c);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
			{
				if (Matches(c, type))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			return _components.FirstOrDefault(c => !c._destroyed && c.GetType().Name == type);
		}

		public T[] GetComponents<T>()
		{
			return GetComponents(typeof(T)).Cast<T>().ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return _components.Where(c => Matches(c, type)).ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return ComponentsInChildren(type, includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return ComponentsInChildren(type, includeInactive).ToArray();
		}

		IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				yield break;
			}
			foreach (Component c in _components.ToArray())
			{
				if (Matches(c, type))
				{
					yield return c;
				}
			}
			foreach (Transform child in _transform._children.ToArray())
			{
				if (!includeInactive && !child._gameObject._activeSelf)
				{
					continue;
				}
				foreach (Component c in child._gameObject.ComponentsInChildren(type, includeInactive))
				{
					yield return c;
				}
			}
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			return ComponentsInParent(type, false).FirstOrDefault();
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return ComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		IEnumerable<Component> ComponentsInParent(Type type, bool includeInactive)
		{
			for (Transform t = _transform; t != null; t = t._parent)
			{
				if (!includeInactive && !t._gameObject.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in t._gameObject._components.ToArray())
				{
					if (Matches(c, type))
					{
						yield return c;
					}
				}
			}
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = _transform; t != null; t = t._parent)
			{
				received |= t._gameObject.Deliver(methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		bool Broadcast(string methodName, object parameter)
		{
			bool received = Deliver(methodName, parameter);
			foreach (Transform child in _transform._children.ToArray())
			{
				received |= child._gameObject.Broadcast(methodName, parameter);
			}
			return received;
		}

		// Calls the named method, public or private, on every MonoBehaviour here; true when one had it.
		internal bool Deliver(string methodName, object value)
		{
			if (!activeInHierarchy || _destroyed)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in _components.ToArray())
			{
				if (c is MonoBehaviour && !c._destroyed)
				{
					received |= Messages.Invoke(c, methodName, value);
				}
			}
			return received;
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string trimmed = name.TrimStart('/');
				int slash = trimmed.IndexOf('/');
				string rootName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
				foreach (GameObject root in Engine.LiveObjects().Where(g => g._transform._parent == null && g.name == rootName && g._activeSelf))
				{
					Transform found = slash < 0 ? root._transform : root._transform.Find(trimmed.Substring(slash + 1));
					if (found != null && found.gameObject.activeInHierarchy)
					{
						return found.gameObject;
					}
				}
				return null;
			}
			return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			return Engine.LiveObjects().FirstOrDefault(g => g._tag == tag && g.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return Engine.LiveObjects().Where(g => g._tag == tag && g.activeInHierarchy).ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			// The mesh is a new empty Mesh that only carries the primitive's name; Unity assigns
			// the built-in geometry for the shape.
			go.AddComponent<MeshFilter>().mesh = new Mesh { name = type.ToString() };
			go.AddComponent<MeshRenderer>();
			// Every shape but Sphere gets a BoxCollider here; Unity gives Capsule and Cylinder a
			// CapsuleCollider and Plane and Quad a MeshCollider.
			if (type == PrimitiveType.Sphere)
			{
				go.AddComponent<SphereCollider>();
			}
			else
			{
				go.AddComponent<BoxCollider>();
			}
			return go;
		}

		internal override void DestroyInternal()
		{
			Engine.DestroyGameObject(this);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return _gameObject?._transform; }
		}

		public string tag
		{
			get { return _gameObject.tag; }
			set { _gameObject.tag = value; }
		}

		internal override string GetName()
		{
			return _gameObject != null ? _gameObject.name : base.GetName();
		}

		internal override void SetName(string value)
		{
			if (_gameObject != null)
			{
				_gameObject.name = value;
			}
			else
			{
				base.SetName(value);
			}
		}

		// Called on a copy made by Instantiate after every field of the hierarchy is copied.
		internal virtual void AfterClone(Component source, Dictionary<object, object> map)
		{
		}

		public bool CompareTag(string tag)
		{
			return _gameObject.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return _gameObject.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return _gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return _gameObject.GetComponents<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return _gameObject.GetComponents(type);
		}

		public void GetComponents<T>(List<T> results)
		{
			_gameObject.GetComponents(results);
		}

		public T GetComponentInChildren<T>()
		{
			return _gameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return _gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return _gameObject.GetComponentInChildren(type);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return _gameObject.GetComponentInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return _gameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return _gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			_gameObject.GetComponentsInChildren(results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			_gameObject.GetComponentsInChildren(includeInactive, results);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return _gameObject.GetComponentsInChildren(type);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return _gameObject.GetComponentsInChildren(type, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return _gameObject.GetComponentInParent<T>();
		}

		public Component GetComponentInParent(Type type)
		{
			return _gameObject.GetComponentInParent(type);
		}

		public T[] GetComponentsInParent<T>()
		{
			return _gameObject.GetComponentsInParent<T>();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return _gameObject.GetComponentsInParent<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			_gameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			_gameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			_gameObject.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			_gameObject.SendMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			_gameObject.SendMessageUpwards(methodName, value, options);
		}

		public void BroadcastMessage(string methodName)
		{
			_gameObject.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			_gameObject.BroadcastMessage(methodName, parameter);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			_gameObject.BroadcastMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			_gameObject.BroadcastMessage(methodName, parameter, options);
		}

		internal override void DestroyInternal()
		{
			Engine.DestroyComponent(this);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
				{
					return;
				}
				_enabled = value;
				if (_gameObject != null && _gameObject.Running && !_destroyed)
				{
					if (value)
					{
						Engine.Enable(this);
					}
					else
					{
						Engine.Disable(this);
					}
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
		}
	}

	// Finds and calls Unity's message methods (Awake, Update, SendMessage targets...) by name, private ones too.
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] Find(Type type, string name)
		{
			lock (_methods)
			{
				MethodInfo[] found;
				if (_methods.TryGetValue((type, name), out found))
				{
					return found;
				}
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Any(o => SameSignature(o, m)))
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				_methods[(type, name)] = found;
				return found;
			}
		}

		static bool SameSignature(MethodInfo a, MethodInfo b)
		{
			return a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));
		}

		internal static bool Has(Component c, string name)
		{
			return Find(c.GetType(), name).Length > 0;
		}

		// Calls a message method with no argument, or with value when it takes one; returns whether it existed.
		internal static bool Invoke(Object c, string name, object value)
		{
			MethodInfo[] methods = Find(c.GetType(), name);
			if (methods.Length == 0)
			{
				return false;
			}
			MethodInfo method = null;
			if (value != null)
			{
				method = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
			}
			if (method == null)
			{
				method = methods.FirstOrDefault(m => m.GetParameters().Length == 0) ?? methods[0];
			}
			if (method.GetParameters().Length == 1 && value == null && method.GetParameters()[0].ParameterType.IsValueType)
			{
				value = Activator.CreateInstance(method.GetParameters()[0].ParameterType);
			}
			object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
			try
			{
				object result = method.Invoke(c, args);
				if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}
	}
}
