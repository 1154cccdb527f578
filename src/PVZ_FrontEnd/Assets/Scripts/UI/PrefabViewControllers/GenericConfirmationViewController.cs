/*
 * Shows a two-choice confirmation dialog named by the controller's dialogName and runs the
 * caller's positive or negative callback from the view's buttons. Present shows it immediately,
 * without the presentation queue, after pausing the canvas behind a snapshot.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.UI{
	[RequireComponent(typeof(Dialog))]
	public class GenericConfirmationView : MonoBehaviour, IConfigurable<GenericConfirmationViewController>
	{
		private GenericConfirmationViewController _controller;
		
		public void Configure(GenericConfirmationViewController inputController) {
			_controller = inputController;
		}
		
		public void ConfirmPositive()
		{
			_controller.confirmPositive();
		}
		
		public void ConfirmNegative()
		{
			_controller.confirmNegative();
		}
		
	}

	public class GenericConfirmationViewController
	{	
		public Callback confirmPositive;
		public Callback confirmNegative;
		public string dialogName;

		// for more specifics on what to do when the confirmation is pressed,
		// use the callbacks provided
		public GenericConfirmationViewController()
		{}
		
		public static void Present(GenericConfirmationViewController controller) {
			controller.ShowView();
		}

		private void ShowView() {
			Belsavel.UI.Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
			Belsavel.UI.ViewManagerRegistry.MainViewManager.Create<Belsavel.UI.Dialog>(dialogName, delegate(Belsavel.UI.Dialog dialog) {
				Belsavel.UI.GenericConfirmationView genericConfirmationView = dialog.gameObject.GetComponent<Belsavel.UI.GenericConfirmationView>();
				genericConfirmationView.Configure(this);

				// dismiss the dialog always
				confirmNegative += dialog.Hide;
				confirmPositive += dialog.Hide;
				dialog.GetOrAddComponent<Belsavel.UI.AndroidBackDefaultHideBehavior>();
				dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
				
				dialog.Show();
			});
		}
	}
}
