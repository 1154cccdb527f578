// Stand-in for Unity's Animator (host-defined states with StateMachineBehaviours, triggers, parameters), RuntimeAnimatorController and AnimationCurve.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string _name;
		internal float _normalizedTime;
		internal float _length;
		internal string _tag;

		public int shortNameHash
		{
			get { return Animator.StringToHash(_name ?? ""); }
		}

		public int nameHash
		{
			get { return fullPathHash; }
		}

		public int fullPathHash
		{
			get { return Animator.StringToHash("Base Layer." + (_name ?? "")); }
		}

		public int tagHash
		{
			get { return Animator.StringToHash(_tag ?? ""); }
		}

		public float normalizedTime
		{
			get { return _normalizedTime; }
		}

		public float length
		{
			get { return _length; }
		}

		/// <summary>
		/// Here speed is always 1 and loop always false, whatever the state; Unity reports the
		/// state's own values.
		/// </summary>
		public float speed
		{
			get { return 1f; }
		}

		public bool loop
		{
			get { return false; }
		}

		public bool IsName(string name)
		{
			return _name != null && (name == _name || name == "Base Layer." + _name);
		}

		public bool IsTag(string tag)
		{
			return _tag == tag;
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
		{
		}

		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash)
		{
		}
	}

	// Holds the states (each with its behaviour templates) and parameter transitions that the host set up; Instantiate copies them.
	public class RuntimeAnimatorController : Object
	{
		internal List<State> States = new List<State>();
		internal List<Transition> Transitions = new List<Transition>();

		internal sealed class State
		{
			public string Name;
			public string Tag;
			public float Length = 1f;
			public StateMachineBehaviour[] Behaviours;
		}

		internal sealed class Transition
		{
			public string From;
			public string To;
			public string Parameter;
			public object Value;
		}

		public AnimationClip[] animationClips
		{
			// Always empty here, while Unity lists the clips the controller uses.
			get { return new AnimationClip[0]; }
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	// Moves between states on SetTrigger (to the state of that name or along a host transition) at its next step, once per frame.
	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController _controller;
		[NonSerialized] List<RuntimeState> _states;
		[NonSerialized] RuntimeState _current;
		[NonSerialized] float _stateTime;
		[NonSerialized] string _playRequest;
		[NonSerialized] readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
		[NonSerialized] readonly List<int> _triggers = new List<int>();

		sealed class RuntimeState
		{
			public RuntimeAnimatorController.State Source;
			public StateMachineBehaviour[] Behaviours;
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return _controller; }
			set
			{
				_controller = value;
				_states = null;
				_current = null;
			}
		}

		public float speed { get; set; } = 1f;

		public bool applyRootMotion { get; set; }

		public int layerCount
		{
			// Only one layer exists here; layer arguments are ignored throughout.
			get { return 1; }
		}

		public bool isInitialized
		{
			get { return _controller != null; }
		}

		internal void ControllerChanged()
		{
			_states = null;
			_current = null;
		}

		List<RuntimeState> States
		{
			get
			{
				if (_states == null)
				{
					_states = new List<RuntimeState>();
					if (_controller != null)
					{
						foreach (RuntimeAnimatorController.State s in _controller.States)
						{
							_states.Add(new RuntimeState { Source = s, Behaviours = s.Behaviours.Select(CopyBehaviour).ToArray() });
						}
					}
				}
				return _states;
			}
		}

		// The copies are ScriptableObjects destroyed with their animator, as in Unity.
		internal void DestroyBehaviours()
		{
			foreach (StateMachineBehaviour b in _states?.SelectMany(s => s.Behaviours) ?? Enumerable.Empty<StateMachineBehaviour>())
			{
				Messages.Invoke(b, "OnDisable", null);
				Messages.Invoke(b, "OnDestroy", null);
			}
		}

		static StateMachineBehaviour CopyBehaviour(StateMachineBehaviour template)
		{
			StateMachineBehaviour copy = (StateMachineBehaviour)Cloner.NewInstance(template.GetType());
			Cloner.CopyFields(template, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
			return copy;
		}

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return (int)~crc;
		}

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
			_parameterNames[StringToHash(name)] = name;
		}

		public void SetTrigger(int id)
		{
			if (!_triggers.Contains(id))
			{
				_triggers.Add(id);
			}
		}

		public void ResetTrigger(string name)
		{
			ResetTrigger(StringToHash(name));
		}

		public void ResetTrigger(int id)
		{
			_triggers.Remove(id);
		}

		[NonSerialized] readonly Dictionary<int, string> _parameterNames = new Dictionary<int, string>();

		void SetParameter(string name, object value)
		{
			int id = StringToHash(name);
			_parameterNames[id] = name;
			_parameters[id] = value;
		}

		T GetParameter<T>(int id)
		{
			object v;
			return _parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T);
		}

		public void SetBool(string name, bool value)
		{
			SetParameter(name, value);
		}

		public void SetBool(int id, bool value)
		{
			_parameters[id] = value;
		}

		public bool GetBool(string name)
		{
			return GetParameter<bool>(StringToHash(name));
		}

		public bool GetBool(int id)
		{
			return GetParameter<bool>(id);
		}

		public void SetInteger(string name, int value)
		{
			SetParameter(name, value);
		}

		public void SetInteger(int id, int value)
		{
			_parameters[id] = value;
		}

		public int GetInteger(string name)
		{
			return GetParameter<int>(StringToHash(name));
		}

		public int GetInteger(int id)
		{
			return GetParameter<int>(id);
		}

		public void SetFloat(string name, float value)
		{
			SetParameter(name, value);
		}

		public void SetFloat(int id, float value)
		{
			_parameters[id] = value;
		}

		public float GetFloat(string name)
		{
			return GetParameter<float>(StringToHash(name));
		}

		public float GetFloat(int id)
		{
			return GetParameter<float>(id);
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, 0f);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, 0f);
		}

		/// <summary>
		/// The layer and normalizedTime are ignored: the state is entered at the next step from
		/// time zero, where Unity starts it at the given normalized time.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
			_playRequest = stateName;
		}

		/// <summary>
		/// No blending here: transitionDuration is ignored and the switch is a plain Play, so
		/// IsInTransition stays false.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration)
		{
			Play(stateName);
		}

		public void CrossFade(string stateName, float transitionDuration, int layer)
		{
			Play(stateName);
		}

		public void Rebind()
		{
			_current = null;
			_stateTime = 0f;
		}

		/// <summary>
		/// deltaTime is ignored: the step advances by Time.deltaTime times speed, unlike Unity,
		/// which evaluates the given delta.
		/// </summary>
		public void Update(float deltaTime)
		{
			Step();
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		// Before its first step (or after a rebind) an animator is in its default state, as Unity's is once enabled.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return Info(_current ?? States.FirstOrDefault());
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			// Always an empty info here, as no transition ever runs.
			return new AnimatorStateInfo();
		}

		AnimatorStateInfo Info(RuntimeState state)
		{
			if (state == null)
			{
				return new AnimatorStateInfo();
			}
			float length = state.Source.Length > 0f ? state.Source.Length : 1f;
			return new AnimatorStateInfo { _name = state.Source.Name, _tag = state.Source.Tag, _length = length, _normalizedTime = _stateTime / length };
		}

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			return GetBehaviours<T>().FirstOrDefault();
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			return States.SelectMany(s => s.Behaviours).OfType<T>().ToArray();
		}

		// One animator step: enter the default state first, else take a pending trigger or transition, else OnStateUpdate (as in Unity, not in the frame a state is entered).
		internal void Step()
		{
			List<RuntimeState> states = States;
			if (states.Count == 0)
			{
				return;
			}
			if (_current == null)
			{
				Enter(states[0]);
				return;
			}
			RuntimeState next = null;
			if (_playRequest != null)
			{
				next = Find(_playRequest);
				_playRequest = null;
			}
			if (next == null)
			{
				next = NextByTransition();
			}
			if (next != null)
			{
				Exit();
				Enter(next);
				return;
			}
			_stateTime += Time.deltaTime * speed;
			AnimatorStateInfo info = Info(_current);
			foreach (StateMachineBehaviour b in _current.Behaviours)
			{
				Guard(() => b.OnStateUpdate(this, info, 0));
			}
		}

		RuntimeState Find(string name)
		{
			return States.FirstOrDefault(s => s.Source.Name == name || "Base Layer." + s.Source.Name == name);
		}

		RuntimeState NextByTransition()
		{
			foreach (int trigger in _triggers.ToArray())
			{
				string name;
				_parameterNames.TryGetValue(trigger, out name);
				RuntimeAnimatorController.Transition transition = _controller.Transitions.FirstOrDefault(t => t.Value == null && t.Parameter == name && (t.From == null || t.From == _current.Source.Name));
				RuntimeState target = transition != null ? Find(transition.To) : name != null ? Find(name) : States.FirstOrDefault(s => StringToHash(s.Source.Name) == trigger);
				if (target != null)
				{
					_triggers.Remove(trigger);
					return target;
				}
			}
			foreach (RuntimeAnimatorController.Transition t in _controller.Transitions)
			{
				if (t.Value == null || (t.From != null && t.From != _current.Source.Name) || t.To == _current.Source.Name)
				{
					continue;
				}
				object v;
				if (_parameters.TryGetValue(StringToHash(t.Parameter), out v) && (Equals(v, t.Value) || (t.Value is Predicate<object> condition && condition(v))))
				{
					return Find(t.To);
				}
			}
			return null;
		}

		void Enter(RuntimeState state)
		{
			_current = state;
			_stateTime = 0f;
			AnimatorStateInfo info = Info(state);
			foreach (StateMachineBehaviour b in state.Behaviours)
			{
				if (_current != state)
				{
					return;
				}
				Guard(() => b.OnStateEnter(this, info, 0));
			}
		}

		void Exit()
		{
			RuntimeState state = _current;
			AnimatorStateInfo info = Info(state);
			foreach (StateMachineBehaviour b in state.Behaviours)
			{
				Guard(() => b.OnStateExit(this, info, 0));
			}
		}

		static void Guard(Action action)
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
	}

	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys.OrderBy(k => k.time).ToArray();
		}

		public int length
		{
			get { return keys.Length; }
		}

		public Keyframe this[int index]
		{
			get { return keys[index]; }
		}

		/// <summary>
		/// Both wrap modes are stored, but Evaluate ignores them and clamps, where Unity loops or
		/// ping-pongs as set.
		/// </summary>
		public WrapMode preWrapMode { get; set; }

		public WrapMode postWrapMode { get; set; }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public int AddKey(float time, float value)
		{
			return AddKey(new Keyframe(time, value));
		}

		/// <summary>
		/// A key at a time that already has one is added beside it here; Unity refuses it and
		/// returns -1.
		/// </summary>
		public int AddKey(Keyframe key)
		{
			keys = keys.Concat(new[] { key }).OrderBy(k => k.time).ToArray();
			return Array.IndexOf(keys, key);
		}

		// Cubic Hermite between the keys around time, clamped at both ends.
		public float Evaluate(float time)
		{
			if (keys.Length == 0)
			{
				return 0f;
			}
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			Keyframe last = keys[keys.Length - 1];
			if (time >= last.time)
			{
				return last.value;
			}
			int i = 0;
			while (keys[i + 1].time < time)
			{
				i++;
			}
			Keyframe a = keys[i];
			Keyframe b = keys[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f)
			{
				return b.value;
			}
			float t = (time - a.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
		}
	}
}
