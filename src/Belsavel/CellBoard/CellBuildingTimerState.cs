/*
 * Animator state behaviour that, on every update, asks its building to finish the timer once the
 * model no longer reports building.
 */
using UnityEngine;

namespace Belsavel.CellBoard
{
	public class CellBuildingTimerState : CellBuildingStateMachineBehaviour
	{
		override public void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			if (BuildingBehaviour != null && !BuildingBehaviour.CellBuildingModel.IsBuilding)
			{
				BuildingBehaviour.FinishBuildingTimer();
			}
		}
	}
}
