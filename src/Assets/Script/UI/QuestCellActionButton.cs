/*
 * When the button inside a quest cell is tapped, finds that cell's quest by its index in the
 * visible quest list, performs the action of the first incomplete task whose action the quest
 * action manager accepts, and then opens that quest's view.
 */
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Quests;
using Belsavel.QuestActions;

namespace Belsavel.Game.UI
{
	public class QuestCellActionButton : MonoBehaviour
	{
		public void ActionButtonTapped()
		{
			QuestCellView cell = GetComponentInParent<QuestCellView>();
			List<IQuest> quests = Singleton<VisibleQuestList>.Instance.QuestList;
			// A missing cell or an index past the list's end makes the tap do nothing, not even
			// open the quest view.
			if (cell == null || cell.Index >= quests.Count)
			{
				return;
			}

			IQuest quest = quests[cell.Index];
			foreach (IQuestTask task in quest.Tasks)
			{
				QuestTaskMessage taskData = task.GetData();
				if (!task.IsComplete() && taskData != null && Singleton<QuestActionManager>.Instance.IsValidAction(taskData.action))
				{
					Singleton<QuestActionManager>.Instance.PerformAction(taskData.action);
					break;
				}
			}
			Singleton<QuestUIManager>.Instance.PresentQuestViewController(quest.Id);
		}
	}
}
