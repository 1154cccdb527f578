using UnityEngine;

namespace Belsavel.Game
{
	public class AppGameStateEndGameBonus : AppGameStateBehaviour
	{
		public static readonly string stateName = "EndGameBonus";
	
		/// <summary>
		/// Runs every frame and moves to Won only once the board is idle and no moves remain.
		/// </summary>
		override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Wait for all animations to resolve.
			if (!AppGameController.BoardIsIdle())
			{
	            return;
			}
			
			// Resume playing until there are no more moves.
			if (AppGameController.CanStillMakeMoves())
			{
				return;
			}
			
			StateMachineUtils.TransitionToState(animator, AppGameStateWon.stateName);
		}
	}
}
