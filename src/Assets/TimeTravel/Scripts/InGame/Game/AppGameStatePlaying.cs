/*
 * Each frame, the playing state waits until transitions and board animations have settled, then
 * decides the outcome. An impossible board, or running out of moves short of the goal, leads to
 * the upsell state. A reached goal leads to the end-game bonus, or straight to won when that bonus
 * is disabled.
 */
using UnityEngine;

namespace Belsavel.Game
{
	public class AppGameStatePlaying : AppGameStateBehaviour
	{
		public static readonly string stateName = "Playing";
	
		override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (AppGameController.IsInTransition())
			{
				return;
			}
			
			// Wait for all animations to resolve.
			if (!AppGameController.BoardIsIdle())
			{
	            return;
			}
			
			// Wait for animations that don't depend on user input.
			if (AppGameController.BoardAnimating())
			{
	            return;
			}
			
			if (AppGameController.GameIsImpossible())
			{
				StateMachineUtils.TransitionToState(animator, AppGameStateUpsell.stateName);
				return;
			}

			// Resume playing until there are no more moves.
			if (!AppGameController.ReachedGoal() && AppGameController.CanStillMakeMoves())
			{
				return;
			}

			// Reached only when the goal is met or no moves remain; a goal met with 3 moves left
			// still arrives here.
			if (AppGameController.ReachedGoal())
			{
				if (AppGameController.EndGameBonusDisabled())
				{
					StateMachineUtils.TransitionToState(animator, AppGameStateWon.stateName);
				}
				else
				{
					StateMachineUtils.TransitionToState(animator, AppGameStateEndGameBonus.stateName);
				}
			}
			else 
			{
				StateMachineUtils.TransitionToState(animator, AppGameStateUpsell.stateName);
			}
		}
	}
}
