/*
 * Writes one configured Animator parameter when a chosen lifecycle callback fires. Each of the
 * four Unity callbacks passes its own timing to SetParameterIfNecessary. That method ignores every
 * call whose timing differs from the configured one. It then writes intValue, floatValue or
 * boolValue, or fires a trigger, under parameterName.
 */
using UnityEngine;

namespace Belsavel.Core { 
	public class SetParamaterStateMachineBehaviour : StateMachineBehaviour {
		public SetParameterTiming timing;
		public ParameterType parameterType;
		public string parameterName;
		public int intValue;
		public float floatValue;
		public bool boolValue;

		override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
			SetParameterIfNecessary(SetParameterTiming.OnStateMachineEnter, animator);
		}

		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			SetParameterIfNecessary(SetParameterTiming.OnStateEnter, animator);
		}

		override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			SetParameterIfNecessary(SetParameterTiming.OnStateExit, animator);
		}

		override public void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
			SetParameterIfNecessary(SetParameterTiming.OnStateMachineExit, animator);
		}


		private void SetParameterIfNecessary(SetParameterTiming timing, Animator animator) {
			// The parameter named timing hides the field, so this.timing is the configured value
			// and timing is the one passed by the callback.
			if (this.timing != timing) {
				return;
			}

			// A parameterType outside these four cases matches no branch and sets nothing.
			switch (parameterType) {
				case ParameterType.Int:
					animator.SetInteger(parameterName, intValue);
					break;
				case ParameterType.Float:
					animator.SetFloat(parameterName, floatValue);
					break;
				case ParameterType.Bool:
					animator.SetBool(parameterName, boolValue);
					break;
				case ParameterType.Trigger:
					animator.SetTrigger(parameterName);
					break;
			}


		}
	}
}
