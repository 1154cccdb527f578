/*
 * Prompts a player who was invited by a friend to connect to Facebook, and after connecting lets
 * them send that friend a gift. Present queues ShowView on the view presentation manager. When
 * ShowView runs it drops the entry if Facebook is already connected; otherwise it creates the
 * dialog, subscribes this controller to its events and hands itself to FBPersonalizedDialogView.
 * The view calls back into FBLogin, SendGift and CloseDialogFromButton. OnViewDismiss removes the
 * queue entry, the view's login listener and the event subscription.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.UI;
using Belsavel.UI.Snapshotter;
using Belsavel.Game;
using Belsavel.Social;
using UnityEngine;

namespace Belsavel.Game
{
    public class FBPersonalizedDialogController : IViewEventSubscriber, IViewDismissSubscriber
    {
        /// <summary>
        /// Both inviter fields must be set before Present: the view formats the name into its text
        /// and uses the id for the profile picture and friend lookup, and SendGift sends to that
        /// id.
        /// </summary>
        public string appInviterName;
        public string appInviterFbuid;
        
        private Dialog _dialog;
        private FBPersonalizedDialogView _personalizedView;
        
        public FBPersonalizedDialogController()
        {}

        public static void Present(FBPersonalizedDialogController controller, ViewPresentation type)
        {
            // The same ShowView method group is later passed to Remove, so it is the key that
            // identifies this controller's queue entry.
            Singleton<ViewPresentationManager>.Instance.Push(controller.ShowView, type, 0.0f);
        }

        private void ShowView()
        {
            if (Singleton<FacebookHelper>.Instance.IsConnected)
            {
                // This dialog is only for players who are not connected yet.
                // If the player connected while the dialog was queued,
                // remove it from the queue and don't present it.
                if (Singleton<ViewPresentationManager>.Instance != null)
                {
                    Singleton<ViewPresentationManager>.Instance.Remove(ShowView);
                }
                
                return;
            }
            
            MainCanvasSnapshotter.PauseAndDisplay();

            ViewManagerRegistry.MainViewManager.Create<Dialog>("FBPersonalizedDialog", (dialog) => {
                _dialog = dialog;
                // The view component is looked up on the created dialog and kept so OnViewDismiss
                // can remove its listeners.
                _personalizedView = dialog.GetComponent<FBPersonalizedDialogView>();
                dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
                dialog.SubscribeToViewEvents(this);
                dialog.Show();
                
                // Configure runs before AddListeners, so the view already holds this controller
                // when a login success event reaches it.
                _personalizedView.Configure(this);
                _personalizedView.AddListeners();
            });
        }

        public void OnViewDismiss(GameObject view)
        {
            if (Singleton<ViewPresentationManager>.Instance != null)
            {
                // Dismissal also removes the queued entry, so a dialog already closed is not shown
                // again from the queue.
                Singleton<ViewPresentationManager>.Instance.Remove(ShowView);
            }
            
            _personalizedView.RemoveListeners();
            _dialog.UnsubscribeToViewEvents(this);
        }

        // -------
        // View Interface
        // -------

        public void FBLogin()
        {
            // Login is started with a null argument; the dialog reacts to the result only through
            // the view's server login success listener.
            AppFacebookHelper.Instance.Login(null);
        }

        public void SendGift()
        {
            List<string> friendIds = new List<string>();
            // The inviter is the only recipient of the gift request.
            friendIds.Add(appInviterFbuid);
    
            // The request carries 0 as its second argument, the game's gift item id, the helper's
            // request message text and a localized dialog title; the last three arguments are
            // null.
            Singleton<FBGiftingModel>.Instance.SendRequests(
                friendIds,
                0,
                Singleton<AppConstants>.Instance.GiftItemId(),
                AppFacebookHelper.Instance.SendRequestMessageText(),
                Singleton<AppStrings>.Instance.StringForKey("FB_DIALOG:SEND_REQUEST_DIALOG_TITLE"),
                null, null, null);
            
            // The dialog is hidden right after the requests are sent, without waiting for their
            // result.
            CloseDialog();
        }
        
        public void CloseDialogFromButton(bool declined)
        {
            // Record that the player declined to connect to Facebook.
            if (declined)
            {
                AppFacebookHelper.Instance.DeclinedToConnectToFacebook();
            }
            
            CloseDialog();
        }
        
        private void CloseDialog()
        {
            // Both close paths, the close button and sending a gift, end here.
            _dialog.Hide();
        }
    }
}
