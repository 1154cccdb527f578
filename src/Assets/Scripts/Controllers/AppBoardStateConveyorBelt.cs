/*
 * Conveyor belt step. When post-settle actions are ignored it moves straight to BossToss. A board
 * with no belts is marked as having activated them. If the activated flag is set or the goal is
 * reached, it shows the big word text and moves to BossToss. Otherwise it starts every belt, sets
 * the flag, and polls each frame until no belt is moving, then goes to Removing.
 */
using UnityEngine;

namespace Belsavel.Game
{
	public class AppBoardStateConveyorBelt : AppBoardStateBehaviour
	{
		public static readonly string stateName = "ConveyorBelt";

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (AppBoardControllerObject.levelState.ignorePostSettleActions)
			{
				StateMachineUtils.TransitionToState(animator, AppBoardStateBossToss.stateName);
				return;
			}

			var appPuzzleBoard = this.BoardAsType<AppPuzzleBoard>();

			if (appPuzzleBoard.conveyorBelts.Count == 0)
			{
				// With no belts, setting the flag sends the board down the BossToss branch below.
				AppBoardControllerObject.levelState.hasActivatedConveyorBelts = true;
			}

			if (AppBoardControllerObject.levelState.hasActivatedConveyorBelts || Singleton<AppGameController>.Instance.ReachedGoal())
			{
				AppBoardControllerObject.ShowBigWordText();

				StateMachineUtils.TransitionToState(animator, AppBoardStateBossToss.stateName);
				return;
			}

			var coveyorBeltEnumerator = appPuzzleBoard.conveyorBelts.Values.GetEnumerator();
			while (coveyorBeltEnumerator.MoveNext())
			{
				var conveyorBelt = coveyorBeltEnumerator.Current;
				conveyorBelt.StartMoving(appPuzzleBoard);
			}

			// While this flag stays set, later entries take the BossToss branch instead of moving
			// the belts again.
			AppBoardControllerObject.levelState.hasActivatedConveyorBelts = true;

			// Checks at once, so belts that finish immediately do not cost an extra frame.
			OnStateUpdate(animator, stateInfo, layerIndex);
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var appPuzzleBoard = this.BoardAsType<AppPuzzleBoard>();
			var coveyorBeltEnumerator = appPuzzleBoard.conveyorBelts.Values.GetEnumerator();
			while (coveyorBeltEnumerator.MoveNext())
			{
				var conveyorBelt = coveyorBeltEnumerator.Current;
				if (conveyorBelt.IsMoving())
				{
					// A single belt still moving keeps the state waiting another frame.
					return;
				}
			}

			// Moving belts can shift tiles, so the flow goes back through Removing.
			StateMachineUtils.TransitionToState(animator, AppBoardStateRemoving.stateName);
		}
	}
}
