using System;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.UI;

namespace Belsavel.Game
{
	/// <summary>
	/// Shows a full-screen loading popup while a supplied coroutine runs, then hides it. Present
	/// pushes ShowView for immediate display; ShowView creates the popup, configures its image,
	/// blocks the Android back button and starts the coroutine on the popup. When the coroutine
	/// ends the popup hides, and on dismissal the hide action runs; the show action runs once the
	/// show animation ends.
	/// </summary>
	public class LoadingFullScreenViewController : Belsavel.UI.IViewEventSubscriber, IViewShowEndSubscriber, IViewDismissSubscriber
	{
		private Popup _popup;
		private Action _showCompletionAction;
		private Action _hideCompletionAction;
		private IEnumerator _completionCoroutine;
		public string _imageName;

		public LoadingFullScreenViewController(IEnumerator loadingCompleteCoroutine, Action showCompletedAction = null, Action hideCompletionAction = null, string imageName = null)
		{
			_showCompletionAction = showCompletedAction;
			_hideCompletionAction = hideCompletionAction;
			_completionCoroutine = loadingCompleteCoroutine;
			_imageName = imageName;
		}

		public static void Present(LoadingFullScreenViewController controller)
		{
			Singleton<ViewPresentationManager>.Instance.Push(controller.ShowView, ViewPresentation.Immediate);
		}

		private void ShowView()
		{
			ViewManagerRegistry.MainViewManager.Create<Popup>("LoadingFullScreenDialog", delegate(Popup popup) 
			{
				_popup = popup;

				LoadingFullScreenView loadingFullScreenView = popup.gameObject.GetComponent<LoadingFullScreenView>();

				if(loadingFullScreenView != null)
				{
					loadingFullScreenView.Configure(this);
				}

				_popup.SubscribeToViewEvents(this);

				popup.gameObject.GetOrAddComponent<AndroidBackNoOpBehavior>();
				_popup.Show();
				
				// The coroutine runs on the popup, so it stops if the popup is destroyed.
				_popup.StartCoroutine (HideAfterCompletionCoroutine ());
			});
		}

		public string GetImageName()
		{
			// An explicit name wins; otherwise a random configured image is used.
			if (!string.IsNullOrEmpty (_imageName)) 
			{
				return _imageName;
			}

			List<string> bgImagesList = AppConstants.Instance.LoadingScreenImages;
			if(bgImagesList != null && bgImagesList.Count > 0) {
				// Random.Range with integers excludes the upper bound, so a list of 4 yields index
				// 0 to 3.
				return bgImagesList[UnityEngine.Random.Range (0, bgImagesList.Count)];
			} 
			else 
			{
				// No configured images gives a null name.
				return null;
			}
		}

		private IEnumerator HideAfterCompletionCoroutine()
		{
			// Waits for the loading coroutine to finish before hiding.
			yield return _popup.StartCoroutine (_completionCoroutine);

			_popup.Hide ();
		}

		public void OnViewDismiss(UnityEngine.GameObject view)
		{
			// Unsubscribes first, then releases the presentation queue, then runs the caller's
			// action.
			_popup.UnsubscribeToViewEvents(this);

			if (Singleton<ViewPresentationManager>.Instance != null)
			{
				Singleton<ViewPresentationManager>.Instance.Remove(ShowView);
			}

			if (_hideCompletionAction != null) 
			{
				_hideCompletionAction ();
			}
		}

		public void OnViewShowEnd(UnityEngine.GameObject view)
		{
			if (_showCompletionAction != null) 
			{
				_showCompletionAction ();
			}
		}
	}
}
