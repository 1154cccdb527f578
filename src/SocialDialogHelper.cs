/*
 * Builds and presents the game's Facebook social dialogs. ShowDialogWithType is the only public
 * entry: it maps a SocialDialogType to a configured controller and presents it with the caller's
 * presentation type. The two lives dialogs share prefab-row setup, cell size and invite action,
 * and differ in which friends they load and which gifting call sends: asking for lives sends
 * requests, sending lives sends gifts. The inbox's send, ask and invite buttons lead back into
 * this same method or the helper's invite.
 */
namespace Belsavel.Game
{
    using UnityEngine;
    using System.Collections.Generic;
    using Belsavel.Core.Context;
    using Belsavel.Core.GameContext;
    using Belsavel.Social;
    using Belsavel.Core;
    using Belsavel.UI;
    using Belsavel.Shop;
    using Belsavel.Puzzle;

    public class SocialDialogHelper
    {
        /// <summary>
        /// Row cell size shared by both lives dialogs; the inbox sets its own 460 by 120.
        /// </summary>
        static Vector2 _socialRowCellSize = new Vector2(460,100);

        static void ShowAskForLivesDialog(ViewPresentation presentationType)
        {
            PuzzleSocialController controller;
            controller = new PuzzleSocialController();
            controller.prefabName = "RequestLivesDialog";
            controller.landscapePrefabName = "RequestLivesDialogLandscape";
            controller.rowPrefabName = "SocialRow";
            controller.landscapeRowPrefabName = "SocialRowLandscape";
            // loadData fills the list it is given with the friends RequestableFriends(50) returns,
            // sorted by full name with string.CompareTo, so the order follows the current culture.
            controller.loadData = (requestableFriends) => {
                requestableFriends.AddRange(FacebookFriendsPlayingGame.Instance.RequestableFriends(50));
                requestableFriends.Sort ((x, y) => {
                    return x.Fullname.CompareTo(y.Fullname);
                });
            };
            // sendAction receives the chosen Facebook ids and sends requests for the gift item,
            // with 0 as gift id and the last three arguments null.
            controller.sendAction = (fbuids) => {
                FBGiftingModel.Instance.SendRequests(fbuids,
                    0, // giftId
                    AppConstants.Instance.GiftItemId(),
                    AppFacebookHelper.Instance.SendRequestMessageText(),
                    AppStrings.Instance.StringForKey("FB_DIALOG:SEND_REQUEST_DIALOG_TITLE"),
                    null,
                    null,
                    null);
            };
            // A method group binds to AppFacebookHelper.Instance as it is when this line runs, not
            // when invite is pressed.
            controller.inviteAction = AppFacebookHelper.Instance.Invite;
            controller.cellSize = _socialRowCellSize;
            PuzzleSocialController.Present(controller, presentationType);
        }

        static void ShowSendLivesDialog(ViewPresentation presentationType)
        {
            PuzzleSocialController controller = new PuzzleSocialController();
            controller.prefabName = "SendLivesDialog";
            controller.landscapePrefabName = "SendLivesDialogLandscape";
            controller.rowPrefabName = "SocialRow";
            controller.landscapeRowPrefabName = "SocialRowLandscape";
            controller.loadData = (giftableFriends) => {
                giftableFriends.AddRange(FacebookFriendsPlayingGame.Instance.GiftableFriends(50));
                giftableFriends.Sort ((x, y) => {
                    return x.Fullname.CompareTo(y.Fullname);
                });
            };
            
            // Sending lives uses SendGift, which takes no gift id, instead of SendRequests.
            controller.sendAction = (fbuids) => {
                FBGiftingModel.Instance.SendGift(fbuids,
                    AppConstants.Instance.GiftItemId(),
                    AppFacebookHelper.Instance.SendGiftMessageText(),
                    AppStrings.Instance.StringForKey("FB_DIALOG:SEND_GIFT_DIALOG_TITLE"),
                    null,
                    null,
                    null);
            };
            controller.inviteAction = AppFacebookHelper.Instance.Invite;
            controller.cellSize = _socialRowCellSize;
            PuzzleSocialController.Present(controller, presentationType);
        }
        
        public static void ShowDialogWithType(SocialDialogType type, ViewPresentation presentationType)
        {
            // A type without a case presents nothing.
            switch(type)
            {
                case SocialDialogType.FBConnect:
                FBLoginViewController controller = new FBLoginViewController();
                // Reward visibility and amount are read once, when the dialog is built.
                controller.showRewards = AppFacebookHelper.Instance.ShouldAwardLoginIncentive();
                controller.rewardAmount = AppConstants.Instance.FacebookInitialLoginBonusFavor();
                FBLoginViewController.Present(controller, presentationType);
                break;
                    
                case SocialDialogType.Inbox:
                PuzzleInboxController inboxController = new PuzzleInboxController();
                inboxController.maxRowsToDisplay = AppConstants.Instance.FacebookDialogConstants.maxInboxMessages;
                inboxController.newsRefreshInterval = AppConstants.Instance.NewsRefreshInterval;
                inboxController.groupDataRefreshInterval = AppConstants.Instance.GroupDataRefreshInterval;
                // These callbacks re-enter ShowDialogWithType with Immediate presentation,
                // whatever presentation the inbox itself used.
                inboxController.showSendLivesAction = () => {
                    ShowDialogWithType(SocialDialogType.SendLives, ViewPresentation.Immediate);
                };
                
                inboxController.showAskForLivesAction = () => {
                    ShowDialogWithType(SocialDialogType.AskForLives, ViewPresentation.Immediate);
                };
                
                inboxController.showInviteFriendAction = () => {
                    AppFacebookHelper.Instance.Invite();
                };
                
                inboxController.receivedGiftAction = AppFacebookHelper.Instance.ReceivedGift;
                // The invite button shows only while DisableFBInvites is false.
                inboxController.shouldShowInviteButton = !AppConstants.Instance.DisableFBInvites;
                inboxController.giftManager = SocialGiftManager.Instance;
                inboxController.cellSize = new Vector2(460, 120);
                PuzzleInboxController.Present(inboxController, presentationType);
                break;    
                
                case SocialDialogType.Invite:
                InviteIntroDialogController.Present(new InviteIntroDialogController(), presentationType);
                break;
                
                case SocialDialogType.SendLives:
                ShowSendLivesDialog(presentationType);
                break;
                
                case SocialDialogType.AskForLives:
                ShowAskForLivesDialog(presentationType);
                break;
                
                case SocialDialogType.FBPersonalizedConnect:
                FBPersonalizedDialogController connectController;
                connectController = new FBPersonalizedDialogController();
                // Inviter id and name are copied into the controller at creation, so later changes
                // on the helper do not reach this dialog.
                connectController.appInviterFbuid = AppFacebookHelper.Instance.appInviterFbuid;
                connectController.appInviterName = AppFacebookHelper.Instance.appInviterName;
                FBPersonalizedDialogController.Present(connectController, presentationType);
                break;
            }
        }
    }
}
