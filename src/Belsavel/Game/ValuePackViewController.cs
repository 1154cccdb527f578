/*
 * Shows the value pack dialog for a notice through the view presentation queue. SetNoticeMessage
 * stores the notice and Present queues ShowView with ViewPresentationManager. ShowView pauses on a
 * main canvas snapshot, creates the dialog, fills it and subscribes to its events. OnViewDismiss
 * then removes ShowView from the queue and unsubscribes.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;
using Belsavel.DisplayNotice;
using Belsavel.Game.UI;

namespace Belsavel.Game
{
	public class ValuePackViewController : INoticeViewController, IViewEventSubscriber, IViewDismissSubscriber
	{
		private ValuePackNoticeMessage _notice;

		public void SetNoticeMessage(INoticeMessage inputMessage)
		{
			// A message of any other type leaves _notice null, and the dialog then shows empty
			// labels.
			_notice = inputMessage as ValuePackNoticeMessage;
		}

		public void Present(ViewPresentation type)
		{
			Singleton<ViewPresentationManager>.Instance.Push(ShowView, type, 0f);
		}

		void ShowView()
		{
			Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
			ViewManagerRegistry.MainViewManager.Create<Dialog>("ValuePackDialog", dialog =>
			{
				dialog.GetComponent<ValuePackView>().Configure(_notice != null ? _notice.DisplayNotice : null);
				// Subscribing here is what routes the dialog's dismissal back to OnViewDismiss.
				dialog.SubscribeToViewEvents(this);
				dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
				dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
				dialog.Show();
			});
		}

		public void OnViewDismiss(GameObject view)
		{
			if (Singleton<ViewPresentationManager>.Instance != null)
			{
				Singleton<ViewPresentationManager>.Instance.Remove(ShowView);
			}
			view.GetComponent<Dialog>().UnsubscribeToViewEvents(this);
		}
	}
}
