/*
 * When the Map state is entered, it shows a loading screen for the world map. Afterwards it opens
 * the current level on the map, and on first load it also presents the world map view.
 */
using UnityEngine;

namespace Belsavel.Game
{
	public class ApplicationStateBehaviourMap : ApplicationStateBehaviour
	{
		public static readonly string stateName = "Map";

		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// The flag is copied before it is cleared, because the completion delegate runs later
			// and must see the original value.
			bool firstLoad = applicationController._firstLoad;
			applicationController._firstLoad = false;
			LoadingFullScreenViewController controller = new LoadingFullScreenViewController(
				applicationController.WorldMapLoadCompletionCoroutine(), applicationController.SetupMap, delegate() {
					if (firstLoad)
					{
						WorldMapViewController.Present(new WorldMapViewController());
					}
					applicationController.OpenLevelOnMap(true);
				});
			LoadingFullScreenViewController.Present(controller);
		}
	}
}
