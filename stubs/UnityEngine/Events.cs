// Stand-in for Unity's UnityEngine.Events: UnityEvent with runtime listeners and host-set persistent calls that Instantiate copies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	// A call set up in the "inspector" (by the host): a method on a target object, copied and remapped by Instantiate.
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public object argument;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] internal List<PersistentCall> _persistentCalls = new List<PersistentCall>();
		[NonSerialized] internal List<Delegate> _listeners = new List<Delegate>();

		List<Delegate> Listeners
		{
			get { return _listeners ?? (_listeners = new List<Delegate>()); }
		}

		public int GetPersistentEventCount()
		{
			return _persistentCalls.Count;
		}

		public string GetPersistentMethodName(int index)
		{
			return _persistentCalls[index].methodName;
		}

		public Object GetPersistentTarget(int index)
		{
			return _persistentCalls[index].target;
		}

		public void RemoveAllListeners()
		{
			Listeners.Clear();
		}

		internal void AddDelegate(Delegate d)
		{
			if (d != null)
			{
				Listeners.Add(d);
			}
		}

		internal void RemoveDelegate(Delegate d)
		{
			// Drops only the first equal delegate, whereas Unity's RemoveListener drops every
			// listener with that target and method, so a listener added twice is entirely gone
			// there but still fires once here.
			Listeners.Remove(d);
		}

		internal void AddPersistent(Object target, string methodName, object argument)
		{
			_persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		}

		// Persistent calls first, then runtime listeners, each with the event's arguments.
		internal void InvokeAll(object[] args)
		{
			foreach (PersistentCall call in _persistentCalls.ToArray())
			{
				if (call.target == null)
				{
					continue;
				}
				MethodInfo method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(m => m.Name == call.methodName && m.GetParameters().Length <= 1)
					.OrderByDescending(m => m.GetParameters().Length == args.Length ? 1 : 0)
					.FirstOrDefault();
				if (method == null)
				{
					Debug.LogError("UnityEvent: no method " + call.methodName + " on " + call.target);
					continue;
				}
				object[] callArgs = method.GetParameters().Length == 0 ? null : call.argument != null ? new[] { call.argument } : args.Length > 0 ? new[] { args[0] } : new object[] { null };
				// A persistent call or runtime listener that throws is logged and the calls after
				// it still run; Unity's Invoke does not catch, so there a throwing listener stops
				// the ones after it.
				try
				{
					method.Invoke(call.target, callArgs);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
			foreach (Delegate d in Listeners.ToArray())
			{
				try
				{
					d.DynamicInvoke(args);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveDelegate(call);
		}

		public void Invoke()
		{
			InvokeAll(new object[0]);
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveDelegate(call);
		}

		public void Invoke(T0 arg0)
		{
			InvokeAll(new object[] { arg0 });
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0, T1> call)
		{
			RemoveDelegate(call);
		}

		public void Invoke(T0 arg0, T1 arg1)
		{
			InvokeAll(new object[] { arg0, arg1 });
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0, T1, T2> call)
		{
			RemoveDelegate(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			InvokeAll(new object[] { arg0, arg1, arg2 });
		}
	}
}
