/*
 * Keeps level-based scheduled item grants current. Once the board's initial cells are added, it
 * recalculates every known schedule. For each schedule it picks the threshold keys whose threshold
 * value the user's level has reached and that are not yet granted.
 */
using System.Collections.Generic;
using Belsavel.CellBoard;
using Belsavel.Core;

namespace Belsavel.Items
{
	public class AppScheduledItemGrantsManager : ScheduledItemGrantsManager<AppScheduledItemGrantsManager>
	{
		protected override void HandleAwake()
		{
			BoardManager.OnInitialCellsAddedToBoard += HandleOnInitialCellsAddedToBoard;
		}

		protected override void HandleOnDestroy()
		{
			BoardManager.OnInitialCellsAddedToBoard -= HandleOnInitialCellsAddedToBoard;
		}

		private void HandleOnInitialCellsAddedToBoard(List<Cell> cells)
		{
			// Iterates a copy of the schedule keys, so the loop is unaffected if the schedules
			// dictionary changes during a recalculation.
			foreach (string scheduleKey in new List<string>(ItemGrantSchedules.Instance.GetSchedules().data.Keys))
			{
				RecalculateItemsToGrantForSchedule(scheduleKey);
			}
		}

		protected override List<int> GetRecalculatedThresholdsToGrantForSchedule(string scheduleKey)
		{
			List<int> thresholds = new List<int>();
			foreach (KeyValuePair<int, ItemGrantsAtThresholdMessage> threshold in ItemGrantSchedules.Instance.GetScheduleForKey(scheduleKey).SortedThresholdMessages)
			{
				// Example: at level 7, thresholds with values 5 and 7 qualify unless already
				// granted, while 8 does not. Keys keep the SortedThresholdMessages order.
				if (threshold.Value.thresholdValue <= UserInfo.Instance.Level && !UserScheduledItemGrantList.Instance.HasThresholdBeenGranted(scheduleKey, threshold.Key))
				{
					thresholds.Add(threshold.Key);
				}
			}
			return thresholds;
		}
	}
}
