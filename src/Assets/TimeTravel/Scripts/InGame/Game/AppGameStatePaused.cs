/*
 * Disables the board on entering the paused state and enables it again on exit, so the board is
 * off for exactly as long as the animator stays paused.
 */
using UnityEngine;

namespace Belsavel.Game
{
	public class AppGameStatePaused : AppGameStateBehaviour
	{
		public static readonly string stateName = "Paused";
		
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
			AppGameController.SetBoardEnabled(false);
        }

        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        	AppGameController.SetBoardEnabled(true);
        }
	}
}
