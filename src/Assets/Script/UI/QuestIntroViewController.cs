/*
 * Presents a quest's intro dialog through the shared presentation queue. The constructor reads
 * everything it needs from the quest data up front: the delay for the queued action, plus the
 * texts and optional cross-promo image for the view config. ShowView then only has to create the
 * dialog, apply the prepared config and subscribe to the dialog's events. Dismissal removes the
 * queued entry and drops the subscription.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;
using Belsavel.Game.UI;
using Belsavel.Quests;

namespace Belsavel.Game
{	
	public class QuestIntroViewController : IViewEventSubscriber, IViewDismissSubscriber
	{
		private bool 					_openQuestViewOnHide = false;
		private Dialog 					_dialog;
		private QuestIntroViewConfig	_config;
		private float					_delay;
		private IQuest					_quest;
		
		public QuestIntroViewController(IQuest questItem, bool openQuestViewOnHide)
		{
			_openQuestViewOnHide = openQuestViewOnHide;
			// introView is dereferenced directly, so the quest must carry intro view data;
			// QuestUIManager builds this controller only after HasIntroView returns true.
			_delay = questItem.GetData().introView.delay;
			
			string crossPromoIconURL = null;

			if (questItem.IsCrossPromoQuest)
			{
				crossPromoIconURL = LegacyImageUtils.CrossPromoQuestThumbnailImageUrlWithFileName(questItem.GetData().icon);
			}
			
			_config = new QuestIntroViewConfig 
			{ 
				controller = this,
				description = questItem.GetData().introView.text,
				title = questItem.GetData().title,
				imageURL = crossPromoIconURL, 
			};
			
			_quest = questItem;
		}

		public static void Present(QuestIntroViewController controller, ViewPresentation type)
		{
			var action = new QuestPresentViewAction(controller.ShowView, controller._quest, controller._delay);
			ViewPresentationManager.Instance.Push(action, type);
		}
		
		private void ShowView()
		{
			Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
			ViewManagerRegistry.MainViewManager.Create<Dialog>("QuestIntroDialog", dialog => 
			{
				_dialog = dialog;
				
				var view = dialog.GetComponent<QuestIntroView>();
				view.Configure(_config);
				
				dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
				dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
				
				dialog.SubscribeToViewEvents(this);
				dialog.Show();
				
			});
		}
		
		#region IViewHideSubscriber implementation
		public void OnViewHideBegin(GameObject view)
		{
			if (_openQuestViewOnHide)
			{
			}
		}
		
		#endregion
		
		#region IViewDismissSubscriber implementations
		public void OnViewDismiss(GameObject view)
		{
			if (ViewPresentationManager.Instance != null)
			{
				ViewPresentationManager.Instance.Remove(ShowView);	
			}
			_dialog.UnsubscribeToViewEvents(this);
		}
		#endregion
	}
} 
