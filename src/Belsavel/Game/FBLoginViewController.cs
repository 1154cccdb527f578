/*
 * Shows the connect dialog through the view presentation queue and handles its buttons. Present
 * pushes ShowView into the ViewPresentationManager. When ShowView runs, it removes itself from the
 * queue if already connected; otherwise it creates the dialog, configures its FBLoginView with
 * this controller, and subscribes to view events. On dismissal the queued entry is removed and the
 * subscription dropped. _dialog must have been set by ShowView before the dialog is dismissed or a
 * button is pressed.
 */
using Belsavel.Core;
using Belsavel.UI;
using Belsavel.Social;
using UnityEngine;

namespace Belsavel.Game
{
    // The Facebook connect dialog, with the first-login reward when it applies
    public class FBLoginViewController : IViewEventSubscriber, IViewDismissSubscriber
    {
        /// <summary>
        /// Prefab name passed to the main view manager when the dialog is created.
        /// </summary>
        public const string FB_LOGIN_DIALOG_PREFAB_NAME = "FBLoginDialog";

        public bool showRewards;
        public int rewardAmount;

        private Dialog _dialog;

        public FBLoginViewController()
        {}

        public static void Present(FBLoginViewController controller, ViewPresentation type)
        {
            Singleton<ViewPresentationManager>.Instance.Push(controller.ShowView, type, 0.0f);
        }

        private void ShowView()
        {
            if (Singleton<FacebookHelper>.Instance.IsConnected)
            {
                // When already connected, the queued entry is removed without showing anything.
                Singleton<ViewPresentationManager>.Instance.Remove(ShowView);
                return;
            }

            // The dialog arrives in a callback, and _dialog is set only there.
            ViewManagerRegistry.MainViewManager.Create<Dialog>(FB_LOGIN_DIALOG_PREFAB_NAME, (dialog) => {
                _dialog = dialog;
                // Ensures the dialog has an AndroidBackDefaultHideBehavior without adding a second
                // one.
                dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                dialog.GetComponent<FBLoginView>().Configure(this);

                dialog.SubscribeToViewEvents(this);
                dialog.Show();
            });
        }

        public void OnViewDismiss(GameObject view)
        {
            if (Singleton<ViewPresentationManager>.Instance != null)
            {
                Singleton<ViewPresentationManager>.Instance.Remove(ShowView);
            }

            _dialog.UnsubscribeToViewEvents(this);
        }

        // -------
        // View Interface
        // -------

        public void FBLogin()
        {
            _dialog.Hide();
            // The dialog is hidden before login starts, and the login call gets a null callback.
            AppFacebookHelper.Instance.Login(null);
        }

        public void CloseDialogFromButton()
        {
            // The decline is recorded before the dialog is hidden.
            AppFacebookHelper.Instance.DeclinedToConnectToFacebook();
            _dialog.Hide();
        }
    }
}
