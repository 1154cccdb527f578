/*
 * Animator state for a running expansion: it shows the progress block on entry, polls the timer
 * each frame and hides the block on exit.
 */
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.Expansion
{
	public class ExpansionExpandingState : ExpansionStateMachineBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// GetOrAddComponent ensures the display exists. OnStateExit relies on this, because it
			// uses plain GetComponent.
			ExpansionBehaviour.gameObject.GetOrAddComponent<ExpansionProgressDisplay>().ShowExpansionBlock(ExpansionBehaviour.ExpansionModel);
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// This is polled every frame while the state is active, so FinishExpansionTimer is
			// called once the timer reports finished.
			if (ExpansionBehaviour.IsExpansionTimerFinished)
			{
				ExpansionBehaviour.FinishExpansionTimer();
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			ExpansionBehaviour.GetComponent<ExpansionProgressDisplay>().hideExpansionBlock(ExpansionBehaviour.ExpansionModel);
		}
	}
}
