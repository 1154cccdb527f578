/*
 * Shows a progress bar for a game object whose work has a total time and a time left, and reports
 * the finished fraction of that time. A caller builds a controller with the two times and an
 * optional completion callback, then passes it to one of three static Present methods. Two of them
 * take a "ProgressBarView" view from the main view manager, configure it and attach a follower
 * component that tracks the object. The third reuses a bar already inside the object's own
 * hierarchy. Complete runs the callback and hides the bar, and the dismiss event removes the
 * follower and drops the subscription.
 */
using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;

namespace Belsavel.CellBoard{
	public class ProgressBarViewController : IViewEventSubscriber, IViewDismissSubscriber {
		private ProgressBarView _progressBarView;
		private ReusableView _reusableView;
		private GameObject _objectInProgress;
		public delegate void OnProgressComplete();
		/// <summary>
		/// The constructor overwrites this empty default with its argument, so the field can end up
		/// null; Complete checks for that before calling it.
		/// </summary>
		private OnProgressComplete _onProgressCompleteCallback = delegate() {};

		public ProgressBarViewController(GameObject objectInProgress, long timeLeft, long totalTime, OnProgressComplete onProgressCompleteCallback=null) {
			this._objectInProgress = objectInProgress;
			this.TimeLeft = timeLeft;
			this.TotalTime = totalTime;
			this._onProgressCompleteCallback = onProgressCompleteCallback;
		}
		
		public long TotalTime {
			get;
			set;
		}
		
		public long TimeLeft {
			get;
			set;
		}
		
		private long ProgressTime {
			get {
				return TotalTime - TimeLeft;
			}
		}
		
		public Vector3? Scale {
			get;
			set;
		}
		
		public Vector2? Pivot {
			get;
			set;
		}

		// does NOT change the parent of the view.
		public static void Present(ProgressBarViewController controller) {
			controller.ShowView();
		}
		
		private void ShowView() {
			// Setup happens inside the callback, once the view manager delivers the view.
			ViewManagerRegistry.MainViewManager.ReuseOrCreate<ReusableView>("ProgressBarView", delegate(ReusableView reusableView) {
				SetupView(reusableView);
			});
		}

		private void ShowViewAtBottom() {
			ViewManagerRegistry.MainViewManager.ReuseOrCreate<ReusableView>("ProgressBarView", delegate(ReusableView reusableView) {
				SetupView(reusableView);
				ViewManagerRegistry.MainViewManager.MoveToBottom(reusableView.gameObject);
			});
		}

		/// <summary>
		/// The bar must be stored before SetToFollow, which adds its follower to _progressBarView's
		/// object. The subscription comes before Show so that OnViewDismiss can later remove the
		/// follower.
		/// </summary>
		private void SetupView(ReusableView reusableView) {
			this._reusableView = reusableView;
			this._progressBarView = reusableView.GetComponent<ProgressBarView>();
			this._progressBarView.Configure(this);
			SetToFollow(_objectInProgress.transform);
			this._reusableView.SubscribeToViewEvents(this);
			this._reusableView.Show();
		}
		
		public static void PresentWithViewInObject(ProgressBarViewController controller) {
			controller.ShowViewInParent();
		}

		public static void PresentViewAtBottomOfHierarchy(ProgressBarViewController controller) {
			controller.ShowViewAtBottom();
		}
		
		private void ShowViewInParent() {
			// Passing true includes inactive children, so a bar hidden by SetActive(false) is
			// still found. Only the first match is used, and with none, nothing happens. No pooled
			// view is stored on this path, so Dismiss has no effect on bars shown this way.
			ProgressBarView[] progressBars = this._objectInProgress.GetComponentsInChildren<ProgressBarView>(true);
			if (progressBars.Length > 0) {
				this._progressBarView = progressBars[0];
				this._progressBarView.Configure(this);
				this._progressBarView.SetActive(true);
			}
		}
		
		public void SetActive(bool active) {
			if (_progressBarView != null) {
				_progressBarView.SetActive(active);
			}
		}

		public void Dismiss() {
			if (_reusableView != null) {
				_reusableView.Hide();
			}
		}

		public void OnViewDismiss(GameObject view) {
			_reusableView.UnsubscribeToViewEvents(this);
			_reusableView = null;
			
			if (_progressBarView != null) {
				_progressBarView.gameObject.RemoveComponent<FollowTransformUIObject>();
			}
		}

		public void SetToFollow(Transform targetTransform) {
			// Each call adds another FollowTransformUIObject; the dismiss handler removes it
			// again.
			FollowTransformUIObject followTransform = _progressBarView.gameObject.AddComponent<FollowTransformUIObject>();
			followTransform.TargetTransform = targetTransform;
		}

		public float GetProgress() {
			// ProgressTime is TotalTime minus TimeLeft, so TotalTime 100 and TimeLeft 25 give 75 /
			// 100 = 0.75. A TotalTime of 0 is float division, which yields NaN or infinity instead
			// of throwing.
			float progress = (float)ProgressTime/(float)TotalTime;
			return progress;
		}

		public void Complete () {
			if (_onProgressCompleteCallback != null) {
				_onProgressCompleteCallback();
			}
			SetActive(false);
		}
	}
}
