using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;

// <summary>
// Attaches itself to the most parent view in the gameObject heirarchy and produces
// snapshot removal behavior based on the number of attached SnapshotRemovalBehaviors
// </summary>
public class SnapshotRemovalBehavior : MonoBehaviour, IViewEventSubscriber, IViewDismissSubscriber {
	private ViewShowHideHelper _viewShowHideHelper;
	private ViewManager _parentViewManager;

	private void Awake() {
		_viewShowHideHelper = this.GetOrAddComponent<ViewShowHideHelper>();
		_viewShowHideHelper.Subscribe(this);
	}

	/// <summary>
	/// Resolved in Start, so a dismissal before Start finds no manager and removes nothing.
	/// </summary>
	private void Start() {
		_parentViewManager = ViewManager.GetParentViewManager(transform);
	}

	// <summary>
	// Call this to remove the snapshot as we progress down the dismissal call chain of the screens
	// </summary>
	public void OnViewDismiss(GameObject view) {
		AttemptSnapshotRemoval();	
	}

	/// <summary>
	/// Uses the Snapshotter under the given manager, not MainCanvasSnapshotter, and resumes it only
	/// when no behaviors remain.
	/// </summary>
	public static void ProcessSnapshotRemovals(ViewManager viewManager) {
		if (viewManager == null) { 
			return; 
		}
		SnapshotRemovalBehavior[] snaps = viewManager.GetViewComponents<SnapshotRemovalBehavior>();
		Snapshotter snapshotter = viewManager.gameObject.GetComponentInChildren<Snapshotter>();
		if (snaps != null && snaps.Length == 0 && snapshotter != null) {
			snapshotter.ResumeAndHide ();
		}
	}

	private void AttemptSnapshotRemoval() {
		if (_parentViewManager == null) {
			return;
		}
		// if this is the last SnapshotRemovalBehavior on the most parent ViewManager
		// then remove the snapshot.
		// this allows us to handle all corner cases.
		SnapshotRemovalBehavior[] snaps = _parentViewManager.GetViewComponents<SnapshotRemovalBehavior>();

		if (snaps == null || 
				snaps.Length == 0 || (snaps.Length == 1 && snaps[0] == this)) {
			if (Snapshotter.MainCanvasSnapshotter == null) { return; }
			Snapshotter.MainCanvasSnapshotter.ResumeAndHide();
		}
	}

	/// <summary>
	/// Destruction also counts as leaving, so the snapshot is not left showing when a view is
	/// destroyed without a dismissal.
	/// </summary>
	private void OnDestroy() {
		AttemptSnapshotRemoval();
		if(_viewShowHideHelper != null) {
			_viewShowHideHelper.Unsubscribe(this);
		}
	}
}
