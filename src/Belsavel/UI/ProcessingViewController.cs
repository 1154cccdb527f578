/*
 * Shows one processing dialog at a time, held in a static instance, and lets a static Dismiss
 * close it even before the dialog exists. Present is ignored while an instance is set; otherwise
 * it queues ShowView, which creates the dialog through a callback. A Dismiss that comes before
 * creation only sets _doNotShow. The creation callback then hides the dialog, releases the
 * snapshot and clears the instance.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.UI{
	public class ProcessingViewController : IViewEventSubscriber, IViewDismissSubscriber {
		private static ProcessingViewController _instance;
		
		private Dialog _dialog;
		private string _dialogName;
		private bool _doNotShow;
		
		public ProcessingViewController(string dialogName="ProcessingViewDialog") {
			this._dialogName = dialogName;
			this._doNotShow = false;
		}
		
		public static void Present(ProcessingViewController controller, ViewPresentation type = ViewPresentation.Immediate) {
			if(_instance == null) {
				_instance = controller;
				ViewPresentationManager.Instance.Push(_instance.ShowView, type);
			}
		}

		private void ShowView() {
			Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
			ViewManagerRegistry.MainViewManager.Create<Dialog>(_dialogName, delegate(Dialog dialog) {
				_dialog = dialog;
				if (!_doNotShow){
					_dialog.SubscribeToViewEvents(this);

					_dialog.gameObject.GetOrAddComponent<AndroidBackNoOpBehavior>();
					_dialog.gameObject.GetOrAddComponent<SnapshotRemovalBehavior>();

					_dialog.Show();
				}else{
					// This dialog has no SnapshotRemovalBehavior and no subscription, so the
					// snapshot and the queue entry are cleaned up here instead of in
					// OnViewDismiss.
					SnapshotRemovalBehavior.ProcessSnapshotRemovals(ViewManagerRegistry.MainViewManager);
					dialog.Hide();
					OnDoNotShow();
				}
			});
		}
		
		public static void Dismiss() {
			if(_instance != null) {
				if (_instance._dialog != null){
					_instance._dialog.Hide();
				}else{
					_instance._doNotShow = true;
				}
			}
		}
		
		public void OnViewDismiss(GameObject view) {
			if(ViewPresentationManager.Instance != null) {
				ViewPresentationManager.Instance.Remove(ShowView);
			}
			
			_dialog.UnsubscribeToViewEvents(this);
			_dialog = null;
			_instance = null;
		}
		
		private void OnDoNotShow() {
			if(ViewPresentationManager.Instance != null) {
				ViewPresentationManager.Instance.Remove(ShowView);
			}
			
			_instance = null;
		}
	}
}
