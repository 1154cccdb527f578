/*
 * Shows the quest-completed dialog for one quest through the shared presentation queue. Present
 * wraps ShowView in a queued action. When the queue runs that action, ShowView pauses the main
 * canvas snapshot, creates the dialog, derives the level id, reward text and icon URL from the
 * quest, configures the view and subscribes to the dialog's events. Dismissal removes the queued
 * ShowView entry and drops the subscription.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;
using Belsavel.Game.UI;
using Belsavel.Quests;

namespace Belsavel.Game
{
	public class QuestCompleteViewController : IViewEventSubscriber, IViewDismissSubscriber
	{
		private Dialog 					_dialog;
		private IQuest 					_quest;
		
		 public QuestCompleteViewController(IQuest questItem)
		{
			_quest = questItem;
		}

		public static void Present(QuestCompleteViewController controller, ViewPresentation type)
		{
			var action = new QuestPresentViewAction(controller.ShowView, controller._quest);
			ViewPresentationManager.Instance.Push(action, type);
		}
		
		private void ShowView()
		{
			Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
			ViewManagerRegistry.MainViewManager.Create<Dialog>("QuestCompletedDialog", dialog => 
			{
				_dialog = dialog;
				
				var view = dialog.GetComponent<QuestCompleteView>();
				
				Core.GameContext.QuestMessage data = _quest.GetData();
				// Precondition: _quest must be a concrete Quests.Quest, because quest is
				// dereferenced below without a null check.
				Quests.Quest quest = _quest as Quests.Quest;
				string questLevelId = string.Empty;
				// The level id is the name of the first criterion of the first task; a missing
				// link anywhere in that chain leaves it empty, and the view then hides its badge.
				var task = quest.Tasks.GetFirst();
				if(task != null)
				{
					var data2 = task.GetData();
					if( data2 != null && data2.criteria != null)
					{
						var criteria = data2.criteria.GetFirst();
						if(criteria != null)
						{
							questLevelId = criteria.name;
						}
					}
				}
				
				string rewardQuantity = string.Empty;
				// Zero or negative favor points leave rewardQuantity empty, so the view shows its
				// no-reward panel; 25 points gives "25".
				if(quest.FavorPoints > 0)  		
				{
					rewardQuantity = quest.FavorPoints.ToString();
				}
				
				bool hasInstallApplicationTask = quest.GetTasksWithType(QuestTaskType.QuestTaskInstallBinary).Count > 0;
				
				string crossPromoIconURL = null;
				// A URL is built only for cross-promo quests that also contain an install task;
				// otherwise it stays null and the view leaves its image untouched.
				if (quest.IsCrossPromoQuest && hasInstallApplicationTask)
				{
					crossPromoIconURL = LegacyImageUtils.CrossPromoQuestThumbnailImageUrlWithFileName(data.icon);	
				}
				
				var questCompleteViewConfig = new QuestCompleteViewConfig {
					controller = this,
					quest = _quest as Quests.Quest,
					questLevelId = questLevelId,
					rewardQuantity = rewardQuantity,
					questDescription = data.title,
					crossPromoIconURL = crossPromoIconURL,
				};
				view.Configure(questCompleteViewConfig);
				
				dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
				dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
				
				_dialog.SubscribeToViewEvents(this);
				_dialog.Show();
				
			});
		}
		
		#region IViewDismissSubscriber implementations
		public void OnViewDismiss(GameObject view)
		{
			if (ViewPresentationManager.Instance != null)
			{
				// Passes the same method group that Present queued, so the manager can match this
				// controller's entry.
				ViewPresentationManager.Instance.Remove(ShowView);	
			}
			_dialog.UnsubscribeToViewEvents(this);
		}
		#endregion
	}
}
