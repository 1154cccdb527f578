/*
 * When the cleanup animator state is entered, it asks the parent BoardExpansionFeature to finish
 * this expansion.
 */
using Belsavel.CellBoard;
using UnityEngine;

namespace Belsavel.Expansion
{
	public class ExpansionCleanupState : ExpansionStateMachineBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			ExpansionBehaviour.GetComponentInParent<BoardExpansionFeature>().FinishUserExpansion(ExpansionBehaviour.ExpansionId);
		}
	}
}
