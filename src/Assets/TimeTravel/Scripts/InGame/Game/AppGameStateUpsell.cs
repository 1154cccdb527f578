/*
 * On entering the upsell state, disables the board and shows the level completion view, the same
 * call the won state makes; exiting the state enables the board again.
 */
using UnityEngine;

namespace Belsavel.Game
{
	public class AppGameStateUpsell : AppGameStateBehaviour
	{
		public static readonly string stateName = "Upsell";

		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			//Stop board controller from processing user input
			AppGameController.SetBoardEnabled(false);
			AppGameController.ShowLevelCompletion();
		}
		
		override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			AppGameController.SetBoardEnabled(true);
		}
	}
}
