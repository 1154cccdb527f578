// Stand-in for Unity's UnityEngine.Object: fake null after Destroy, Instantiate, DontDestroyOnLoad and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	public class Object
	{
		static int _nextInstanceId = 1;

		[NonSerialized] internal bool _destroyed;
		[NonSerialized] int _instanceId = System.Threading.Interlocked.Increment(ref _nextInstanceId);
		[SerializeField] string _name = "";

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		public HideFlags hideFlags { get; set; }

		internal virtual string GetName()
		{
			return _name;
		}

		internal virtual void SetName(string value)
		{
			_name = value ?? "";
		}

		public int GetInstanceID()
		{
			return _instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return _instanceId;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o._destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it
			// is true.
			DestroyImmediate(obj);
		}

		// Marks the object destroyed; GameObject and Component override to run their life cycle.
		internal virtual void DestroyInternal()
		{
			_destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject._dontDestroyOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go._components)
				{
					if (type.IsInstanceOfType(c) && !c._destroyed)
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original, null, false, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent, false, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate(original, position, rotation, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent, true, tr =>
			{
				tr.position = position;
				tr.rotation = rotation;
			});
		}

		public static Object Instantiate(Object original)
		{
			return Instantiate(original, null, false, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate<Object>(original, position, rotation, null);
		}

		static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
			{
				Object copy = (Object)Cloner.NewInstance(original.GetType());
				Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				map[original] = copy;
				Cloner.CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> objectMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool prefab = Engine.BuildingPrefab || (parent != null && parent.gameObject._isPrefab);
			GameObject result = Cloner.CloneHierarchy(sourceGo, objectMap, prefab);
			result.name = sourceGo.name + "(Clone)";
			Transform sourceTr = sourceGo.transform;
			if (parent != null)
			{
				if (worldPositionStays)
				{
					result.transform.SetParentSilently(parent);
					result.transform.position = sourceTr.position;
					result.transform.rotation = sourceTr.rotation;
				}
				else
				{
					result.transform.SetParentSilently(parent);
				}
			}
			if (place != null)
			{
				place(result.transform);
			}
			Engine.Activate(result);
			return (Object)objectMap[original];
		}
	}

	// Copies GameObject hierarchies and the serialized fields of their components for Object.Instantiate.
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly _standIn = typeof(Object).Assembly;

		internal static object NewInstance(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		internal static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map, bool prefab)
		{
			List<KeyValuePair<Object, Object>> pairs = new List<KeyValuePair<Object, Object>>();
			GameObject root = CloneObjects(source, null, map, pairs, prefab);
			foreach (KeyValuePair<Object, Object> pair in pairs)
			{
				CopyFields(pair.Key, pair.Value, map);
			}
			foreach (KeyValuePair<Object, Object> pair in pairs)
			{
				(pair.Value as Component)?.AfterClone((Component)pair.Key, map);
			}
			return root;
		}

		static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Object, Object>> pairs, bool prefab)
		{
			GameObject copy = GameObject.CreateSuspended(source.name, source.transform.GetType(), prefab);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy._activeSelf = source._activeSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.CopyLocal(source.transform);
			if (parent != null)
			{
				copy.transform.SetParentSilently(parent);
			}
			foreach (Component c in source._components)
			{
				if (c is Transform || c._destroyed)
				{
					continue;
				}
				Component cc = (Component)NewInstance(c.GetType());
				copy.AttachSuspended(cc);
				map[c] = cc;
				pairs.Add(new KeyValuePair<Object, Object>(c, cc));
			}
			foreach (Transform child in source.transform._children.ToArray())
			{
				CloneObjects(child.gameObject, copy.transform, map, pairs, prefab);
			}
			return copy;
		}

		static FieldInfo[] FieldsOf(Type type)
		{
			lock (_fields)
			{
				FieldInfo[] fields;
				if (_fields.TryGetValue(type, out fields))
				{
					return fields;
				}
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					bool standIn = t.Assembly == _standIn;
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.FieldType.IsPointer)
						{
							continue;
						}
						if (typeof(Delegate).IsAssignableFrom(f.FieldType))
						{
							continue;
						}
						if (!standIn && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
						{
							continue;
						}
						if (!standIn && !IsSerializableType(f.FieldType))
						{
							continue;
						}
						list.Add(f);
					}
				}
				fields = list.ToArray();
				_fields[type] = fields;
				return fields;
			}
		}

		static bool Serializable(Type type)
		{
			return (type.Attributes & TypeAttributes.Serializable) != 0;
		}

		static bool IsSerializableType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializableType(type.GetGenericArguments()[0]);
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (type.IsInterface || type.IsAbstract || type.IsGenericType || type == typeof(object) || typeof(Delegate).IsAssignableFrom(type))
			{
				return false;
			}
			return type.IsValueType ? type.Assembly == _standIn || Serializable(type) : Serializable(type);
		}

		internal static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in FieldsOf(source.GetType()))
			{
				f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			object mapped;
			if (value is Object)
			{
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || depth > 8)
			{
				return value;
			}
			// A plain object referenced from two fields stays shared in the copy, and null stays
			// null; Unity's default serializer instead gives each field its own copy and fills
			// null fields of serializable classes with new instances.
			if (map.TryGetValue(value, out mapped))
			{
				return mapped;
			}
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				map[value] = list;
				foreach (object item in (IList)value)
				{
					list.Add(CopyValue(item, map, depth + 1));
				}
				return list;
			}
			if (type.IsValueType)
			{
				if (type.Assembly == _standIn)
				{
					return value;
				}
				object boxed = RuntimeHelpers.GetUninitializedObject(type);
				CopyFieldsDeep(value, boxed, map, depth);
				return boxed;
			}
			if (!Serializable(type) && type.Assembly != _standIn)
			{
				return value;
			}
			object clone = NewInstance(type);
			map[value] = clone;
			CopyFieldsDeep(value, clone, map, depth);
			return clone;
		}

		static void CopyFieldsDeep(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in FieldsOf(source.GetType()))
			{
				f.SetValue(target, CopyValue(f.GetValue(source), map, depth + 1));
			}
		}
	}
}
