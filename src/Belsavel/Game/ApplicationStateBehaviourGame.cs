/*
 * When the Game state is entered, it clears the first-load flag and shows a loading screen that
 * runs the game load coroutine and SetupGame.
 */
using UnityEngine;

namespace Belsavel.Game
{
	public class ApplicationStateBehaviourGame : ApplicationStateBehaviour
	{
		public static readonly string stateName = "Game";

		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			applicationController._firstLoad = false;
			LoadingFullScreenViewController controller = new LoadingFullScreenViewController(
				applicationController.GameLoadCompletionCoroutine(), applicationController.SetupGame);
			LoadingFullScreenViewController.Present(controller);
		}
	}
}
