/*
 * Invites wait for Login, which reports completion only when the server confirms the account link.
 * The leaderboard controller is wired to Login, Invite and the gift texts. ShowAppStartDialog
 * shows the inbox when connected and a connect prompt when not. Each choice is throttled by its
 * own timestamp in PlayerPrefs. The connect prompt waits for the deferred app link, so
 * ReadAppInviter can fill the inviter fields that pick the personalised dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.AppConstants;
using Belsavel.Energy;
using Belsavel.Levels;
using Belsavel.Puzzle;
using Belsavel.Social;
using Belsavel.UI;

namespace Belsavel.Game
{
    // The game's layer over FacebookHelper: login with the first-login bonus, invites, gifts, leaderboards and the app start dialogs
    public class AppFacebookHelper : Singleton<AppFacebookHelper>
    {
        /// <summary>
        /// PlayerPrefs keys that hold the last time, as a TimeUtils.Now string, at which each app
        /// start dialog passed its interval check.
        /// </summary>
        private const string kLastAppStartPopupTimeKey = "AppFacebookHelper.LastAppStartPopupTime";
        private const string kLastAppStartInboxTimeKey = "AppFacebookHelper.LastAppStartInboxTime";

        /// <summary>
        /// These are filled from the deferred app link query. A non-empty fbuid switches the
        /// connect prompt to the personalised type.
        /// </summary>
        public string appInviterFbuid;
        public string appInviterName;

        public bool ShouldAwardLoginIncentive()
        {
            return FacebookHelper.Instance.ShouldAwardLoginIncentive();
        }

        /// <summary>
        /// When already connected, onDone runs at once. Otherwise it runs only after the server
        /// reports a successful link; on any failure it is never called.
        /// </summary>
        public void Login(Action onDone)
        {
            if (FacebookHelper.Instance.IsConnected)
            {
                if (onDone != null)
                {
                    onDone();
                }
                return;
            }

            // The incentive check is read before logging in, so the result reflects the state from
            // before connecting.
            bool awardIncentive = ShouldAwardLoginIncentive();
            FBLoginLinker.FBLoginEventCallback linked = null;
            FBLoginLinker.FBLoginFailedCallback linkFailed = null;

            // Each handler removes both subscriptions, so one login attempt fires at most one
            // handler. Nothing is left attached for later attempts.
            linked = (appRequestIds) => {
                FBLoginLinker.OnServerFBLoginSuccess -= linked;
                FBLoginLinker.OnServerFBLoginFailed -= linkFailed;

                // The bonus message appears only if the incentive was due and the server has
                // marked the initial bonus as received.
                if (awardIncentive && UserInfo.Instance.ReceivedFbInitialLoginBonus)
                {
                    ShowLoginBonusMessage();
                }

                if (onDone != null)
                {
                    onDone();
                }
            };

            linkFailed = (message) => {
                FBLoginLinker.OnServerFBLoginSuccess -= linked;
                FBLoginLinker.OnServerFBLoginFailed -= linkFailed;
            };

            FBLoginLinker.OnServerFBLoginSuccess += linked;
            FBLoginLinker.OnServerFBLoginFailed += linkFailed;

            // No success callback is passed, because success is reported through the server link
            // event above. A client-side failure detaches both handlers and only logs.
            FacebookHelper.Instance.Login(null, (message) => {
                FBLoginLinker.OnServerFBLoginSuccess -= linked;
                FBLoginLinker.OnServerFBLoginFailed -= linkFailed;
                Debug.Log("Facebook login failed: " + message);
            });
        }

        public void Logout()
        {
            FacebookHelper.Instance.Logout(null, (message) => {
                Debug.Log("Facebook logout failed: " + message);
            });
        }

        public void Invite()
        {
            if (AppConstants.Instance.DisableFBInvites)
            {
                return;
            }

            // Invites need a connected account, so the invite dialog opens inside Login's
            // completion.
            Login(() => {
                FacebookHelper.Instance.AppInvite(SharedConstants.Instance.FbAppInviteAppLinkUrl,
                    SharedConstants.Instance.FbAppInvitePreviewImageUrl,
                    () => {},
                    (message) => {
                        Debug.Log("Facebook invite failed: " + message);
                    });
            });
        }

        public void ReceivedGift(int itemId, int quantity)
        {
            // Only the configured gift item counts; its quantity is added to energy.
            if (itemId != AppConstants.Instance.GiftItemId())
            {
                Debug.Log("Received gift of unknown item " + itemId);
                return;
            }

            EnergyManager.Instance.AddToEnergy(quantity, false);
        }

        public string SendRequestMessageText()
        {
            return AppStrings.Instance.StringForKey("FB_DIALOG:SEND_REQUEST_MESSAGE");
        }

        public string SendGiftMessageText()
        {
            return AppStrings.Instance.StringForKey("FB_DIALOG:SEND_GIFT_MESSAGE");
        }

        public void SetupLeaderboard(LevelsLeaderboardView leaderboardView, int levelId)
        {
            LevelsLeaderboardController controller = new LevelsLeaderboardController(leaderboardView);
            controller.levelId = levelId;

            ILevelProgressMessage progress = PuzzleLevelProgressDictionary.Instance.LevelProgressForLevel(levelId);
            // If there is no progress record or inner progress for the level, the player's score
            // is 0.
            controller.myScore = progress != null && progress.LevelProgress != null ? progress.LevelProgress.highScore : 0;

            controller.giftItemId = AppConstants.Instance.GiftItemId();
            controller.giftMessage = SendGiftMessageText();
            controller.giftDialogTitle = AppStrings.Instance.StringForKey("FB_DIALOG:SEND_GIFT_DIALOG_TITLE");
            controller.fbConnectAction = () => {
                Login(null);
            };
            controller.fbInviteAction = Invite;
            controller.fbReward = AppConstants.Instance.FacebookInitialLoginBonusFavor();
            controller.showFBRewardView = ShouldAwardLoginIncentive();

            // The controller is initialized before the view is configured with it.
            controller.Initialize();
            leaderboardView.Configure(controller);
        }

        public void DeclinedToConnectToFacebook()
        {
            // The counter only changes when AppUserInfo already exists and has data; otherwise the
            // decline is not recorded.
            if (AppUserInfo.IsInstantiated() && AppUserInfo.Instance.HasData())
            {
                AppUserInfo.Instance.NumberOfTimesDeclinedFBConnect += 1;
            }
        }

        public void ShowAppStartDialog()
        {
            FacebookDialogConstantsMessage constants = AppConstants.Instance.FacebookDialogConstants;
            if (constants == null)
            {
                return;
            }

            if (FacebookHelper.Instance.IsConnected)
            {
                // For example, with appStartInboxMinMessages of 3, two requests and one gift give
                // 3, so the inbox shows if the interval has elapsed. IntervalElapsed comes last,
                // so the timestamp is only updated when the other conditions already hold.
                int inboxCount = FBGiftingModel.Instance.RequestEntries().Count + FBGiftingModel.Instance.AcceptAndResendGiftEntries().Count;
                if (constants.appStartInboxInterval > 0
                    && inboxCount > 0
                    && inboxCount >= constants.appStartInboxMinMessages
                    && IntervalElapsed(kLastAppStartInboxTimeKey, constants.appStartInboxInterval))
                {
                    SocialDialogHelper.ShowDialogWithType(SocialDialogType.Inbox, ViewPresentation.Background);
                }
                return;
            }

            // A non-positive interval turns the popup off. The elapsed check also records the
            // current time when it passes.
            if (constants.appStartPopupInterval <= 0 || !IntervalElapsed(kLastAppStartPopupTimeKey, constants.appStartPopupInterval))
            {
                return;
            }

            // The connect prompt is shown whether or not the link fetch succeeds; only success can
            // set the inviter first.
            FacebookHelper.Instance.FetchDeferredAppLinkData((returnValue) => {
                ReadAppInviter(returnValue);
                ShowAppStartConnectDialog();
            }, (message) => {
                ShowAppStartConnectDialog();
            });
        }

        private void ShowAppStartConnectDialog()
        {
            // The check is repeated because this runs after an asynchronous fetch, during which
            // the user may have connected.
            if (FacebookHelper.Instance.IsConnected)
            {
                return;
            }

            SocialDialogType type = string.IsNullOrEmpty(appInviterFbuid) ? SocialDialogType.FBConnect : SocialDialogType.FBPersonalizedConnect;
            SocialDialogHelper.ShowDialogWithType(type, ViewPresentation.Background);
        }

        private void ReadAppInviter(IDictionary<string, object> appLinkData)
        {
            object url;
            // The link is read from target_url, or from url when target_url is absent.
            if (appLinkData == null || !(appLinkData.TryGetValue("target_url", out url) || appLinkData.TryGetValue("url", out url)) || url == null)
            {
                return;
            }

            string urlString = url.ToString();
            int queryStart = urlString.IndexOf('?');
            if (queryStart < 0)
            {
                return;
            }

            foreach (string parameter in urlString.Substring(queryStart + 1).Split('&'))
            {
                string[] keyValue = parameter.Split('=');
                // Pairs without exactly one '=' are skipped, including any value that itself
                // contains '='. For example, "?fbuid=12&name=A%20B" sets fbuid to "12" and name to
                // "A B".
                if (keyValue.Length != 2)
                {
                    continue;
                }

                if (keyValue[0] == "fbuid")
                {
                    appInviterFbuid = Uri.UnescapeDataString(keyValue[1]);
                }
                else if (keyValue[0] == "name")
                {
                    appInviterName = Uri.UnescapeDataString(keyValue[1]);
                }
            }
        }

        /// <summary>
        /// This returns false only when a stored time parses and less than interval has passed.
        /// Otherwise it stores now and returns true, so a missing or unreadable value counts as
        /// elapsed. For example, with last 1000 and interval 3600, a now of 4000 returns false, and
        /// a now of 5000 returns true and stores 5000.
        /// </summary>
        private bool IntervalElapsed(string key, int interval)
        {
            long now = TimeUtils.Now;
            long last;
            if (long.TryParse(PlayerPrefs.GetString(key, string.Empty), out last) && now - last < interval)
            {
                return false;
            }

            PlayerPrefs.SetString(key, now.ToString());
            PlayerPrefs.Save();
            return true;
        }

        private void ShowLoginBonusMessage()
        {
            MessageViewController messageController = new MessageViewController(
                AppStrings.Instance.StringForKey("FB_CONNECT:LOGIN_BONUS_HEADER"),
                AppStrings.Instance.StringForKey("FB_CONNECT:LOGIN_BONUS_MESSAGE", AppConstants.Instance.FacebookInitialLoginBonusFavor()),
                "MessageDialog");
            // The message text includes the configured initial login bonus amount.
            MessageViewController.Present(messageController, ViewPresentation.Immediate);
        }
    }
}
