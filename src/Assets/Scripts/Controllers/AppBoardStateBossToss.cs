/*
 * Boss obstacle step. When post-settle actions are ignored it goes straight to Spread. Otherwise,
 * in boss mode with the goal not yet reached, it signals a puzzle update and asks the controller
 * to try adding a boss obstacle. It then waits for all board animations to finish before moving to
 * Spread.
 */
using Belsavel.UI;
using UnityEngine;

namespace Belsavel.Game
{
    public class AppBoardStateBossToss : AppBoardStateBehaviour
    {
        public static readonly string stateName = "BossToss";

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (AppBoardControllerObject.levelState.ignorePostSettleActions)
            {
                StateMachineUtils.TransitionToState(animator, AppBoardStateSpread.stateName);
                return;
            }

            if (Singleton<AppGameController>.Instance.IsBossMode() && !Singleton<AppGameController>.Instance.ReachedGoal())
            {
                // Only the boss-mode branch raises the puzzle-updated signal; other levels pass
                // straight through.
                AppGameController.TriggerPuzzleGameUpdated();
                AppBoardControllerObject.AttemptToPerformBossObstacleAddition();
            }
            // Checking right away lets the state leave in the same frame when no animation was
            // queued.
            OnStateUpdate(animator, stateInfo, layerIndex);
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
			if (AppBoardControllerObject.levelState.boardAnimations.Animating())
			{
				return;
			}

			StateMachineUtils.TransitionToState(animator, AppBoardStateSpread.stateName);
        }
    }
}
