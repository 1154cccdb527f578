/*
 * While a state is active, rolls once per elapsed interval for a chance to fire a trigger.
 * OnStateEnter starts a fresh stopwatch, which OnStateUpdate needs.
 */
using System.Diagnostics;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Core {
	public class SetTriggerRandomlyStateMachineBehaviour : StateMachineBehaviour {
		public string parameterName;
		public int triggerChancePercent;
		public long triggerChanceIntervalMs = 1000; // 1 Second
		private Stopwatch _stopwatch;

		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			_stopwatch = new Stopwatch();
			_stopwatch.Start();
		}

		override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			if (_stopwatch.ElapsedMilliseconds > triggerChanceIntervalMs) {
				int random = Random.Range(0, 100);
				// Random.Range with ints excludes 100, so triggerChancePercent 25 fires on rolls 0
				// to 24, and 100 or more fires on every roll.
				if (random < triggerChancePercent) {
					animator.SetTrigger(parameterName);
				}

				_stopwatch.Reset();
				_stopwatch.Start();
			}
		}
	}
}
