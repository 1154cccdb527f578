/*
 * Waits each frame until the board animations stop, then clears them and moves the animator to the
 * Scattering state.
 */
using UnityEngine;

namespace Belsavel.Game {
public class AppBoardStatePostRemovalAnimations : AppBoardStateBehaviour
{
	public static readonly string stateName = "PostRemovalAnimations";

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		if(AppBoardControllerObject.levelState.boardAnimations.Animating())
		{
			return;
		}

		AppBoardControllerObject.levelState.boardAnimations.Clear();

		StateMachineUtils.TransitionToState(animator, AppBoardStateScattering.stateName);
	}
}
}
