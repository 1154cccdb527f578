// Stand-in for Unity's MonoBehaviour with coroutines, Invoke and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool _awoken;
		[NonSerialized] internal bool _started;
		[NonSerialized] internal bool _enabledCalled;
		[NonSerialized] internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
		[NonSerialized] internal readonly List<Invocation> _invocations = new List<Invocation>();

		public bool useGUILayout { get; set; }

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (_gameObject == null || !_gameObject.activeInHierarchy || _destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return new Coroutine(this, routine, null) { _done = true };
			}
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			System.Reflection.MethodInfo method = Messages.Find(GetType(), methodName).FirstOrDefault(m => typeof(IEnumerator).IsAssignableFrom(m.ReturnType));
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
			return StartCoroutine(routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine(this, routine, methodName);
			_coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in _coroutines.Where(c => c.Root == routine).ToArray())
			{
				co.Stop();
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.Stop();
			}
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in _coroutines.Where(c => c._methodName == methodName).ToArray())
			{
				co.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				co.Stop();
			}
		}

		public void Invoke(string methodName, float time)
		{
			_invocations.Add(new Invocation(methodName, Time.time + time, -1f));
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			_invocations.Add(new Invocation(methodName, Time.time + time, repeatRate));
		}

		public void CancelInvoke()
		{
			_invocations.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			_invocations.RemoveAll(i => i.MethodName == methodName);
		}

		public bool IsInvoking()
		{
			return _invocations.Count > 0;
		}

		public bool IsInvoking(string methodName)
		{
			return _invocations.Any(i => i.MethodName == methodName);
		}

		// Runs the Invoke calls that are due; called by the player loop.
		internal void RunInvocations()
		{
			foreach (Invocation inv in _invocations.ToArray())
			{
				if (_destroyed || !isActiveAndEnabled)
				{
					return;
				}
				if (inv.Due > Time.time || !_invocations.Contains(inv))
				{
					continue;
				}
				if (inv.Repeat > 0f)
				{
					inv.Due += inv.Repeat;
				}
				else
				{
					_invocations.Remove(inv);
				}
				Messages.Invoke(this, inv.MethodName, null);
			}
		}

		internal sealed class Invocation
		{
			public readonly string MethodName;
			public float Due;
			public readonly float Repeat;

			public Invocation(string methodName, float due, float repeat)
			{
				MethodName = methodName;
				Due = due;
				Repeat = repeat;
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// The coroutine loop has no case for this type, so yielding it resumes on the next frame like
	/// yield return null; Unity resumes after the next FixedUpdate instead.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float _until;

		public WaitForSecondsRealtime(float time)
		{
			_until = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < _until; }
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;

		public WaitUntil(Func<bool> predicate)
		{
			_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !_predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;

		public WaitWhile(Func<bool> predicate)
		{
			_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return _predicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool _isDone;

		public bool isDone
		{
			get { return _isDone; }
		}

		public float progress
		{
			// Progress is only 0 or 1 in this stub, unlike Unity, which reports fractional
			// progress while loading and holds at 0.9 while allowSceneActivation is false.
			get { return _isDone ? 1f : 0f; }
		}

		public int priority { get; set; }

		public bool allowSceneActivation { get; set; } = true;
	}

	// A running coroutine: a stack of enumerators stepped by the player loop.
	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour _owner;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal readonly string _methodName;
		internal bool _done;
		float _waitUntil = -1f;
		int _resumeFrame;
		Coroutine _waitFor;
		readonly List<Coroutine> _waiters = new List<Coroutine>();
		AsyncOperation _waitOperation;
		bool _endOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			_owner = owner;
			Root = routine;
			_methodName = methodName;
			_stack.Push(routine);
		}

		internal IEnumerator Root { get; }

		internal bool WaitsForEndOfFrame
		{
			get { return _endOfFrame; }
		}

		internal void Stop()
		{
			_done = true;
			_stack.Clear();
			_owner._coroutines.Remove(this);
		}

		// Whether the coroutine may resume now (its wait is over).
		internal bool Ready(bool endOfFrame)
		{
			if (_done)
			{
				return false;
			}
			if (_endOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame)
			{
				return false;
			}
			if (_waitFor != null)
			{
				return _waitFor._done;
			}
			if (_waitOperation != null)
			{
				return _waitOperation._isDone;
			}
			return Time.frameCount >= _resumeFrame && Time.time >= _waitUntil;
		}

		// As Unity, a coroutine that waits for this one goes on in the same frame this one ends.
		void ResumeWaiters()
		{
			Coroutine[] waiters = _waiters.ToArray();
			_waiters.Clear();
			foreach (Coroutine waiter in waiters)
			{
				if (waiter._waitFor == this && waiter.Ready(false))
				{
					waiter.Step();
				}
			}
		}

		// Advances the coroutine to its next yield.
		internal void Step()
		{
			_waitFor = null;
			_waitOperation = null;
			_endOfFrame = false;
			_waitUntil = -1f;
			while (!_done)
			{
				if (_owner._destroyed)
				{
					Stop();
					return;
				}
				IEnumerator top = _stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (_done)
				{
					return;
				}
				if (!more)
				{
					_stack.Pop();
					if (_stack.Count == 0)
					{
						_done = true;
						_owner._coroutines.Remove(this);
						ResumeWaiters();
						return;
					}
					continue;
				}
				object current = top.Current;
				// An enumerator that yields itself (BatchAsyncRequest) waits a frame, as it would in Unity.
				if (current is IEnumerator nested && !_stack.Contains(nested) && !(current is CustomYieldInstruction && !((CustomYieldInstruction)current).keepWaiting))
				{
					_stack.Push(nested);
					continue;
				}
				if (current is WaitForSeconds wait)
				{
					_waitUntil = Time.time + wait._seconds;
				}
				else if (current is Coroutine co)
				{
					_waitFor = co;
					co._waiters.Add(this);
				}
				else if (current is AsyncOperation op)
				{
					_waitOperation = op;
				}
				else if (current is WaitForEndOfFrame)
				{
					_endOfFrame = true;
				}
				_resumeFrame = Time.frameCount + 1;
				return;
			}
		}
	}
}
