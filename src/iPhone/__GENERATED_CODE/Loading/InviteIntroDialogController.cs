/*
 * Shows the invite intro dialog, whose single button starts a Facebook friend invite and then
 * hides the dialog. Present queues ShowView on the view presentation manager. ShowView connects
 * InviteIntroDialogView to this controller and subscribes for view events, and OnViewDismiss takes
 * the queue entry and the subscription back out.
 */
using Belsavel.Core;
using Belsavel.UI;
using Belsavel.Game;
using Belsavel.Social;
using UnityEngine;


namespace Belsavel.Game
{
    public class InviteIntroDialogController : IViewEventSubscriber, IViewDismissSubscriber
    {
        private Dialog _dialog;
        
        public InviteIntroDialogController()
        {}

        public static void Present(InviteIntroDialogController controller, ViewPresentation presentationType)
        {
            Singleton<ViewPresentationManager>.Instance.Push(controller.ShowView, presentationType, 0.0f);
        }

        private void ShowView()
        {
            ViewManagerRegistry.MainViewManager.Create<Dialog>("InviteIntroDialog", (dialog) => {
                dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                InviteIntroDialogView introView = dialog.gameObject.GetComponent<InviteIntroDialogView>();
                // The view is configured before Show, so its invite button already reaches this
                // controller once the dialog is visible.
                introView.Configure(this);

                dialog.SubscribeToViewEvents(this);
                dialog.Show();
                // The dialog is stored only inside the creation callback; InviteFriends and
                // OnViewDismiss use it and so depend on that callback having run.
                _dialog = dialog;
            });
        }

        public void OnViewDismiss(GameObject view)
        {
            if (Singleton<ViewPresentationManager>.Instance != null)
            {
                // Removes the entry by the same ShowView delegate that Present pushed.
                Singleton<ViewPresentationManager>.Instance.Remove(ShowView);
            }
            
            _dialog.UnsubscribeToViewEvents(this);
        }
        
        // -------
        // View Interface
        // -------

        public void InviteFriends()
        {
            AppFacebookHelper.Instance.Invite();
            
            // Hiding the dialog leads to OnViewDismiss, which clears the queue entry and the
            // subscription.
            _dialog.Hide();
        }
    }
}
