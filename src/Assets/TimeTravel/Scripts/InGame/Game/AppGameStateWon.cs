/*
 * On entering the won state, records the game as a win for the user and then shows the level
 * completion view.
 */
using UnityEngine;
using Belsavel.Audio;

namespace Belsavel.Game
{
	public class AppGameStateWon : AppGameStateBehaviour
	{
		public static readonly string stateName = "Won";
		
		public const string BG_LEVEL_WIN = "bg_level_win.wav";

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        	AppGameController.UpdateUserAfterGame(true);
        	AppGameController.ShowLevelCompletion();
        }
	}
}
