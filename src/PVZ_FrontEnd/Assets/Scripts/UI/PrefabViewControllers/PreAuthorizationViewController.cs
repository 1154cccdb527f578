/*
 * Asks the player to accept push notifications and runs optional accept and close callbacks. Four
 * Present variants choose between queuing ShowView with the view presentation manager and showing
 * it at once, and whether to replace the default no-op callbacks. The view's two buttons call
 * SetDeviceToken or CloseDialog, each of which hides the dialog before running its callback.
 * Dismissal leaves the queue when the queue was used.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;

namespace Belsavel.Game.UI{
	public class PreAuthorizationView : MonoBehaviour, IConfigurable<PreAuthorizationViewController> {
		private PreAuthorizationViewController _controller;

		public void Configure(PreAuthorizationViewController inputController) {
			_controller = inputController;
		}

		public void AcceptNotifications() {
			_controller.SetDeviceToken();
		}

		public void CloseNotifications() {
			_controller.CloseDialog();
		}
	}

	public class PreAuthorizationViewController : IViewEventSubscriber, IViewDismissSubscriber {
		private Dialog _dialog;
		private bool _usingViewPresenter;

		// ActionCallbacks/Delegates
		private System.Action _onAcceptNotifications = delegate() {};
		private System.Action _onCloseNotifications = delegate() {};

		public static void Present(PreAuthorizationViewController controller, ViewPresentation type) {
			controller._usingViewPresenter = true;
			ViewPresentationManager.Instance.Push(controller.ShowView, type);
		}

		public static void Present(PreAuthorizationViewController controller, ViewPresentation type,
		                           System.Action onAccept, System.Action onClose) {
			controller._usingViewPresenter = true;
			// These replace the no-op defaults, and SetDeviceToken and CloseDialog invoke them
			// directly, so callers must pass non-null actions.
			controller._onAcceptNotifications = onAccept;
			controller._onCloseNotifications = onClose;
			ViewPresentationManager.Instance.Push(controller.ShowView, type);
		}

		public static void PresentWithoutViewPresentation(PreAuthorizationViewController controller) {
			controller._usingViewPresenter = false;
			controller.ShowView();
		}

		public static void PresentWithoutViewPresentation(PreAuthorizationViewController controller,
		                                                  System.Action onAccept, System.Action onClose) {
			controller._usingViewPresenter = false;
			controller._onAcceptNotifications = onAccept;
			controller._onCloseNotifications = onClose;
			controller.ShowView();
		}

		private void ShowView() {
			// The canvas snapshot is paused only on the queued path, while the
			// SnapshotRemovalBehavior below is added on both paths.
			if (this._usingViewPresenter) {
				Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
			}
			ViewManagerRegistry.MainViewManager.Create<Dialog>("PreAuthorizationDialog", delegate(Dialog dialog) {
				this._dialog = dialog;

				Belsavel.Game.UI.PreAuthorizationView preAuthorizationView = dialog.gameObject.GetComponent<Belsavel.Game.UI.PreAuthorizationView>();
				preAuthorizationView.Configure(this);

				dialog.SubscribeToViewEvents(this);
				dialog.GetOrAddComponent<Belsavel.UI.AndroidBackDefaultHideBehavior>();
				dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
				dialog.Show();
			});
		}

		public void SetDeviceToken() {
			PushNotificationManager.Instance.SetDeviceToken();
			_dialog.Hide();
			_onAcceptNotifications();
		}

		public void CloseDialog() {
			_dialog.Hide();
			_onCloseNotifications();
		}

		public void OnViewDismiss(GameObject view) {
			// Only the queued variants added an entry, and the null check covers a missing
			// presentation manager instance.
			if (_usingViewPresenter && ViewPresentationManager.Instance != null) {
				ViewPresentationManager.Instance.Remove(ShowView);
			}

			_dialog.UnsubscribeToViewEvents(this);
		}

	}
}
