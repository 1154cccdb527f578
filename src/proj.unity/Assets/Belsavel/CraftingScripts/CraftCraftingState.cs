/*
 * While the crafting state updates, sets CraftMaturityReached once the cell's craft time remaining
 * reaches zero.
 */
using UnityEngine;

namespace Belsavel.Crafting {
	public class CraftCraftingState : CraftStateMachineBehaviour {
		override public void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo,
		                                   			int layerIndex) {
			//check if craft just matured
			if(CraftCellBehaviour.CraftTimeRemaining <= 0) {
				animator.SetBool("CraftMaturityReached", true);
			}
		}
	}
}
