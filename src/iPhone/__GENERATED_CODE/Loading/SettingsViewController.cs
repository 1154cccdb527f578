/*
 * Runs the settings dialog. It reads and writes the sound, music and hint preferences, starts
 * platform sign-in and sign-out and Facebook login and logout, and opens the FAQ dialog. Present
 * shows the dialog at once behind a paused canvas snapshot and configures SettingsView with this
 * controller. It then subscribes to game context updates so the open view stays current.
 * OnViewDismiss removes that subscription and the view event subscription, so each Present should
 * be matched by a dismiss.
 */
using UnityEngine;
using Belsavel.UI;
using Belsavel.UI.Snapshotter;
using Belsavel.Core;
using Belsavel.Social;
using Belsavel.Core.AppConstants;
using Belsavel.Game;
using Belsavel.Audio;
using Belsavel.Puzzle;
using Belsavel.Core.GameContext;
using System.Collections.Generic;


namespace Belsavel.Game
{
    public class SettingsViewController : IViewEventSubscriber, IViewDismissSubscriber
    {
        private SettingsView _settingsView;

        public SettingsViewController()
        {}
        
        public static void Present(SettingsViewController controller)
        {
            controller.ShowView();
        }
        
        private void ShowView()
        {
            MainCanvasSnapshotter.PauseAndDisplay();

            ViewManagerRegistry.MainViewManager.Create<Dialog>("SettingsDialog", (dialog) => {
                // The view is kept so later context updates and the sign-in callback can configure
                // it again.
                _settingsView = dialog.gameObject.GetComponent<SettingsView>();
                _settingsView.Configure(this);

                dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
                dialog.SubscribeToViewEvents(this);
                dialog.Show();
                
                // Listening starts only after the view exists and has been configured once.
                AddListeners();
            });
        }
        
        public void OnViewDismiss(GameObject view)
        {
            RemoveListeners();
            // The dialog is taken from the dismissed GameObject, because this controller stores no
            // reference to it.
            view.GetComponent<Dialog>().UnsubscribeToViewEvents(this);
        }
        
        private void AddListeners()
        {
            GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
        }
        
        private void RemoveListeners()
        {
            GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
        }
        
        private void HandleOnGameContextUpdated(System.Collections.Generic.Dictionary<string, object> updatedKeys)
        {
            // Any context update configures the whole view again, whichever keys changed.
            if (_settingsView != null) {
                _settingsView.Configure(this);
            }
        }
        
        #region -> View Interface
        
        public bool IsSoundEffectsOn()
        {
            return Singleton<UserInfo>.Instance.EffectsSoundEnabled;
        }
        
        public bool IsMusicSoundOn()
        {
            return Singleton<UserInfo>.Instance.MusicSoundEnabled;
        }
        
        public bool IsHintsOn()
        {
            return Singleton<PuzzleUserInfo>.Instance.HintsEnabled;
        }
        
        public void SetSoundEffects(bool newValue)
        {
            Singleton<UserInfo>.Instance.EffectsSoundEnabled = newValue;
            // The stored preference and the live audio are both updated, so the change is heard
            // right away; volume is all or nothing, 1 when on and 0 when off.
            Singleton<AudioController>.Instance.SetMasterVolumeSFX(newValue ? 1 : 0);
        }
        
        public void SetMusicSound(bool newValue)
        {
            Singleton<UserInfo>.Instance.MusicSoundEnabled = newValue;
            // Same rule for music: true sets master music volume to 1, false sets it to 0.
            Singleton<AudioController>.Instance.SetMasterVolumeMusic(newValue ? 1 : 0);
        }

        public void SetHints(bool newValue)
        {
            // Only the stored flag changes; no other system is told here.
            Singleton<PuzzleUserInfo>.Instance.HintsEnabled = newValue;
        }

        public void PresentFAQDialog()
        {
            FAQViewController.Present(new FAQViewController());
        }

        /// <summary>
        /// If the player is already signed in, the achievements UI opens at once. Otherwise a
        /// processing dialog is shown during authentication, and the callback dismisses it on both
        /// outcomes before opening achievements or showing a failure message.
        /// </summary>
        public void OpenSocialPlatform()
        {
            if(SocialPlatformUtils.Instance.Authenticated())
            {
                SocialPlatformUtils.Instance.ShowAchievementUI();
            }else
            {
                ProcessingViewController processingController = new ProcessingViewController("ProcessingViewDialog");
                ProcessingViewController.Present(processingController, ViewPresentation.Immediate);
                SocialPlatformUtils.Instance.Authenticate((bool success) => {
                    ProcessingViewController.Dismiss();
                    if (success) 
                    {
                        // Configuring again shows the logout button now that the player is signed
                        // in.
                        _settingsView.Configure(this);
                        SocialPlatformUtils.Instance.ShowAchievementUI();
                    } 
                    else
                    {
                        string messageString = string.Empty;
                        messageString = Singleton<AppStrings>.Instance.StringForKey("GOOGLE_PLAY:LOGIN_ERROR");
                        // The failure dialog shows only the localized failure header and login
                        // error text; every label and callback argument is null.
                        MessageViewController messageViewController = new MessageViewController(
                            Singleton<AppStrings>.Instance.StringForKey("DIALOG:HEADER_FAILURE"),
                            messageString,
                            "MessageDialog",
                            null, null, null, null, false);
                        MessageViewController.Present(messageViewController, ViewPresentation.Immediate);
                    }
                });
            }
        }

        public void OpenSocialPlatformLogout()
        {
            SocialPlatformUtils.Instance.SignOut();
        }

        public bool IsGooglePlayLoggedIn()
        {
            // Uses the same check that OpenSocialPlatform uses to choose between showing
            // achievements and signing in.
            return SocialPlatformUtils.Instance.Authenticated();
        }

        public void FacebookLogin()
        {
            AppFacebookHelper.Instance.Login(null);
        }

        public void FacebookLogout()
        {
            AppFacebookHelper.Instance.Logout();
        }
        #endregion

    }
}
