/*
 * Asks the player to turn on notifications in the device settings, with text chosen by whether the
 * device can open its settings screen. Each controller is presented either queued through the view
 * presentation manager or immediately. The flag that each Present overload sets decides whether
 * dismissal removes a queue entry. The view shows DialogText and calls OpenDeviceSettings on
 * confirm, and dismissal runs the caller's action.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;

namespace Belsavel.Game.UI {
	public class PreAuthorizationSettingView : MonoBehaviour, IConfigurable<PreAuthorizationSettingViewController> {
		private PreAuthorizationSettingViewController _controller;
		[SerializeField] private FontController _textBody;

		public void Configure(PreAuthorizationSettingViewController inputController) {
			_controller = inputController;

			_textBody.text = _controller.DialogText;
		}

		public void OnConfirmTapped() {
			_controller.OpenDeviceSettings();
		}
	}
}

public class PreAuthorizationSettingViewController : IViewEventSubscriber, IViewDismissSubscriber {
	private const string _preAuthorizationSettingAvailable = "Click below to open device settings and change notifications to the ON state.";
	private const string _preAuthorizationSettingUnavailable = "To get notifications, you need to enable them in the device settings. Go to Settings>Notifications Center> Bakery Story2";

	private Dialog _dialog;
	private bool _usingViewPresenter;
	private System.Action _onDismiss = delegate() {};

	public PreAuthorizationSettingViewController(System.Action onDismiss) {
		// Replaces the empty default. OnViewDismiss invokes it without a null check, so callers
		// must pass an action.
		this._onDismiss = onDismiss;
	}

	public string DialogText {
		get {
			if (DeviceUtils.Instance.SupportOpenDeviceSettings) {
				return _preAuthorizationSettingAvailable;
			}
			return _preAuthorizationSettingUnavailable;
		}
	}

	public static void Present(PreAuthorizationSettingViewController controller, ViewPresentation type) {
		controller._usingViewPresenter = true;
		ViewPresentationManager.Instance.Push(controller.ShowView, type);
	}

	public static void Present(PreAuthorizationSettingViewController controller) {
		controller._usingViewPresenter = false;
		controller.ShowView();
	}

	/// <summary>
	/// No snapshot is paused here and no SnapshotRemovalBehavior is added.
	/// </summary>
	private void ShowView() {
		ViewManagerRegistry.MainViewManager.Create<Dialog>("PreAuthorizationSettingDialog", delegate(Dialog dialog) {
			this._dialog = dialog;

			Belsavel.Game.UI.PreAuthorizationSettingView preAuthorizationView = dialog.gameObject.GetComponent<Belsavel.Game.UI.PreAuthorizationSettingView>();
			preAuthorizationView.Configure(this);

			dialog.SubscribeToViewEvents(this);
			dialog.GetOrAddComponent<Belsavel.UI.AndroidBackDefaultHideBehavior>();
			dialog.Show();
		});
	}

	/// <summary>
	/// Opening the settings leaves the dialog up; only when that is unsupported does confirming
	/// close the dialog.
	/// </summary>
	public void OpenDeviceSettings() {
		if (DeviceUtils.Instance.SupportOpenDeviceSettings) {
			DeviceUtils.Instance.OpenDeviceSettings();
		} else {
			_dialog.Hide();
		}
	}

	public void OnViewDismiss(GameObject view) {
		if (_usingViewPresenter) {
			ViewPresentationManager.Instance.Remove(ShowView);
		}

		this._onDismiss();

		_dialog.UnsubscribeToViewEvents(this);
	}

}
