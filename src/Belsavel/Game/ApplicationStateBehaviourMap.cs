using UnityEngine;

namespace Belsavel.Game
{
	public class ApplicationStateBehaviourMap : ApplicationStateBehaviour
	{
		public static readonly string stateName = "Map";

		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			LoadingFullScreenViewController controller = new LoadingFullScreenViewController(
				applicationController.WorldMapLoadCompletionCoroutine(), applicationController.SetupMap, delegate() {
					applicationController.OpenLevelOnMap(true);
				});
			LoadingFullScreenViewController.Present(controller);
		}
	}
}
