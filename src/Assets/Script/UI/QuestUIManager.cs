/*
 * Singleton that links quest lifecycle events to quest dialogs. Initialize subscribes to
 * QuestManager's started, progress and completed events and queues background intro dialogs for
 * already visible quests that need one. It returns a disposable that removes the same three
 * handlers. A started quest may get a background intro, a visible completed quest gets a
 * completion dialog, and a quest the player picks gets its intro immediately if it has one.
 */
using System;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Quests;
using Belsavel.UI;

namespace Belsavel.Game
{
	public class QuestUIManager : Singleton<QuestUIManager> 
	{ 
		public QuestUIManager() {}
		
		public IDisposable Initialize()
		{
			AddListeners();
			foreach (IQuest quest in VisibleQuestList.Instance.QuestList)
			{
				if (HasNewIncompleteMandatoryIntroView(quest))
				{
					this.ShowIntroView(quest, true, ViewPresentation.Background);
				}
			}				

			// The handlers are passed as method groups; delegates with the same target and method
			// compare equal, so Dispose removes exactly the ones added in AddListeners.
			return new Unsubscriber(OnQuestProgress, OnQuestCompleted, OnQuestStarted);
		}

		public void PresentQuestViewController(int selectedQuestId = -1)
		{
			if (selectedQuestId != -1)
			{
				IQuest quest = QuestManager.Instance.LoadQuestById(selectedQuestId);
				// The list is re-sorted only when the new flag actually changes.
				if (quest.IsNew)
				{
					quest.IsNew = false;
            		OnQuestUIStatusUpdate();
				}
			}			
		}
		
		public void OnNewQuestSelected(Quests.IQuest quest)
		{
			if (HasIntroView(quest))
			{
				ShowIntroView(quest, false, ViewPresentation.Immediate);
			}	
		}
		
		public void OnQuestUIStatusUpdate()
        {
			VisibleQuestList.Instance.SortCurrentQuestList();
        }
		
		private void AddListeners()
		{
			QuestManager.OnQuestTaskProgress += OnQuestProgress;
			QuestManager.OnQuestComplete += OnQuestCompleted;
			QuestManager.OnQuestStarted += OnQuestStarted;
		}
		
		private void OnQuestProgress(IQuestTask task)
		{
		}

		private void OnQuestStarted(IQuest quest)
		{
			if (HasNewIncompleteMandatoryIntroView(quest))
			{
				this.ShowIntroView(quest, true, ViewPresentation.Background);	
			}
		}

		private void OnQuestCompleted(IQuest quest)
		{
			if (quest.IsVisible)
			{
				QuestCompleteViewController.Present(new QuestCompleteViewController(quest), ViewPresentation.Background);
			}
		}
		
		private void ShowIntroView(IQuest quest, bool openQuestViewOnHide, ViewPresentation presentationType)
		{
			
			QuestIntroViewController.Present(new QuestIntroViewController(quest, openQuestViewOnHide), presentationType);
		}
		
		/// <summary>
		/// An intro is forced only for a quest that is new, has intro data and cannot be completed
		/// yet; in that case the data's mandatory flag decides.
		/// </summary>
		private bool HasNewIncompleteMandatoryIntroView(IQuest quest)
		{
			if (quest.IsNew && this.HasIntroView(quest) && !quest.CanComplete())
			{
				Core.GameContext.QuestMessage questData = quest.GetData();
				Core.GameContext.IntroViewMessage introViewData = questData.introView;	
				return introViewData.mandatory;
			}	
			return false;
		}
		
		private bool HasIntroView(IQuest quest)
		{
			if (quest != null)
			{
				Core.GameContext.QuestMessage questData = quest.GetData();
				if (questData != null)
				{
					// A null quest, null quest data or null intro data all yield false, which also
					// guards the direct introView reads made by callers.
					return !(questData.introView == null);
				}
			}
			return false;
		}
		
		
		class Unsubscriber : IDisposable
		{
			private QuestManager.QuestTaskDelegate 	_onQuestProgress;
			private QuestManager.QuestDelegate 		_onQuestCompleted;
			private QuestManager.QuestDelegate 		_onQuestStarted;
			
			public Unsubscriber(
				QuestManager.QuestTaskDelegate progress, 
				QuestManager.QuestDelegate completed,
				QuestManager.QuestDelegate started
				)
			{
				_onQuestProgress = progress;
				_onQuestCompleted = completed;
				_onQuestStarted = started;
			}
		
			public void Dispose()
			{
				QuestManager.OnQuestTaskProgress -= _onQuestProgress;
				QuestManager.OnQuestComplete -= _onQuestCompleted;
				QuestManager.OnQuestStarted -= _onQuestStarted;
			}
		}
	}
}
