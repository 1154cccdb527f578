/*
 * Builds a message dialog with a header, a body and up to two button labels, and routes button
 * presses to the caller's callbacks. MessageViewController.Present queues ShowView with the view
 * presentation manager. ShowView pauses the main canvas behind a snapshot and creates the dialog
 * prefab, then configures its MessageView from the controller's texts and button settings. The
 * view forwards button presses back to the controller. On dismissal the controller leaves the
 * presentation queue, unsubscribes and runs its post-dismiss callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;

namespace Belsavel.UI{
	public class MessageView : MonoBehaviour, IConfigurable<MessageViewController> {
		private MessageViewController _controller;

		// dependencies
		[SerializeField] private FontController _headerText;
		[SerializeField] private FontController _messageText;
		[SerializeField] private FontController _positiveButtonText;
		[SerializeField] private FontController _negativeButtonText;
		[SerializeField] private Button _closeButton;
		[SerializeField] private Button _positiveButton;
		[SerializeField] private Button _negativeButton;

		public void Configure(MessageViewController inputController) {
			_controller = inputController;

			// A text is written only when the controller supplies a non-empty value; otherwise the
			// prefab's own text stays.
			if(_headerText != null && !string.IsNullOrEmpty(_controller.HeaderText)) {
				_headerText.text =  _controller.HeaderText;
			}
			
			if(_messageText != null && !string.IsNullOrEmpty(_controller.MessageText)) {
				_messageText.text = _controller.MessageText;
			}

			if(_positiveButtonText != null && !string.IsNullOrEmpty(_controller.PositiveButtonText)) {
				_positiveButtonText.text = _controller.PositiveButtonText;
			}
			
			if(_negativeButtonText != null && !string.IsNullOrEmpty(_controller.NegativeButtonText)) {
				_negativeButtonText.text = _controller.NegativeButtonText;
			}

			// Decides which buttons get AndroidBackButton. The shown close button and the negative
			// button both get it, and the positive button gets it only when neither did. A close
			// button that exists but is hidden does not count.
			bool setNegativePositive = false;
			if (_closeButton != null) {
				_closeButton.gameObject.SetActive (inputController.showCloseButton);
				if (inputController.showCloseButton) {
					_closeButton.gameObject.GetOrAddComponent<AndroidBackButton> ();
					setNegativePositive = true;
				}
			}
			if (_negativeButton != null) {
				_negativeButton.gameObject.GetOrAddComponent<AndroidBackButton> ();
				setNegativePositive = true;
			}
			if (!setNegativePositive && _positiveButton != null) {
				_positiveButton.gameObject.GetOrAddComponent<AndroidBackButton> ();
			}
		}

		public void ConfirmNegativeButtonPressed() {
			_controller.ConfirmNegative();
		}

		public void ConfirmPositiveButtonPressed() {
			_controller.ConfirmPositive();
		}
	}

	public class MessageViewController : IViewEventSubscriber, IViewDismissSubscriber {
		private string _headerText;
		private string _messageText;
		private string _positiveButtonText;
		private string _negativeButtonText;
		private string _prefabName;

		private System.Action _confirmPositive;
		private System.Action _confirmNegative;
		private System.Action _postDismiss;

		/// <summary>
		/// True from ShowView until the dialog finishes being created; Present ignores calls made
		/// in that window.
		/// </summary>
		public bool Loading {
			get;
			private set;
		}
		
		public string HeaderText {
			get {
				return _headerText;
			}
		}
		
		public string MessageText {
			get {
				return _messageText;
			}
		}
		
		public string PositiveButtonText {
			get {
				return _positiveButtonText;
			}
		}
		
		public string NegativeButtonText {
			get {
				return _negativeButtonText;
			}
		}

		public bool showCloseButton;

		public MessageViewController( string header = null,
		                              string message = null,
		                              string prefabName = "MessageDialog",
		                              string positiveButtonText = null,
		                              string negativeButtonText = null,
					      System.Action confirmPositiveCallback = null,
					      System.Action confirmNegativeCallback = null,
						  bool showCloseButton = false) {
			_headerText = header;
			_messageText = message;
			// Null callbacks become empty delegates, so ConfirmPositive and ConfirmNegative can
			// invoke them directly.
			_confirmPositive = confirmPositiveCallback ?? delegate {};
			_confirmNegative = confirmNegativeCallback ?? delegate {};
			_postDismiss = delegate {};

			_positiveButtonText = positiveButtonText;
			_negativeButtonText = negativeButtonText;
			_prefabName = prefabName;
			this.showCloseButton = showCloseButton;
		}

		public void SetPostDismissCallback(System.Action postDismissCallback) {
			_postDismiss = postDismissCallback ?? delegate {};
		}

		public static void Present(MessageViewController controller, Belsavel.UI.ViewPresentation type = Belsavel.UI.ViewPresentation.Immediate) {

			if(controller.Loading) {
				return;
			}

			// A delegate bound to this instance's ShowView compares equal to a later ShowView of
			// the same instance, which lets OnViewDismiss remove this entry.
			Belsavel.UI.ViewPresentationManager.Instance.Push(controller.ShowView, type);
		}

		private void ShowView() {
			Loading = true;
			Belsavel.UI.Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
			Belsavel.UI.ViewManagerRegistry.MainViewManager.Create<Belsavel.UI.Dialog>(_prefabName, delegate(Belsavel.UI.Dialog dialog) {
				Loading = false;
				MessageView messageView = dialog.GetComponent<MessageView>();
				messageView.Configure(this);
				// SnapshotRemovalBehavior resumes and hides the canvas snapshot paused above once
				// the last such dialog on its manager is dismissed or destroyed.
				dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
				dialog.SubscribeToViewEvents(this);
				dialog.Show();
			});
		}
		
		public void OnViewDismiss(GameObject view) {
			if (Singleton<Belsavel.UI.ViewPresentationManager>.Instance != null) {
				Singleton<Belsavel.UI.ViewPresentationManager>.Instance.Remove(ShowView);
			}
			
			view.GetComponent<ViewShowHideHelper>().Unsubscribe(this);

			// Runs last, after the queue entry is removed and the subscription is dropped.
			_postDismiss();
		}

		public void ConfirmNegative() {
			_confirmNegative();
		}

		public void ConfirmPositive() {
			_confirmPositive();
		}
	}
}
