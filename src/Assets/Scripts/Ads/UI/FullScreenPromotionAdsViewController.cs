/*
 * Shows a full-screen promotion dialog built from portrait and landscape sprites, and routes the
 * dialog's events back to this controller. Present queues ShowView with the
 * ViewPresentationManager. When ShowView runs, it pauses the main canvas snapshot, creates the
 * dialog asynchronously, configures its FullScreenPromotionAdsView with this controller and starts
 * listening for device orientation changes. OnViewDismiss undoes that setup by removing the queued
 * entry, unsubscribing from view events and dropping the orientation listener, so ShowView must
 * have run and set _dialog before the dismissal arrives.
 */
using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;

namespace Belsavel.Ads.UI
{
    public class FullScreenPromotionAdsViewController : IViewEventSubscriber,
        IViewDismissSubscriber
    {
        public FullScreenPromotionAdsViewController(Sprite backgroundSpritePortrait_, Sprite closeButtonSpritePortrait_,
            Sprite backgroundSpriteLandscape_, Sprite closeButtonSpriteLanadscape_)
        {
            backgroundSpritePortrait = backgroundSpritePortrait_;
            closeButtonSpritePortrait = closeButtonSpritePortrait_;
            backgroundSpriteLandscape = backgroundSpriteLandscape_;
            closeButtonSpriteLandscape = closeButtonSpriteLanadscape_;
        }

        public static void Present(FullScreenPromotionAdsViewController controller, ViewPresentation type)
        {
            // ShowView is pushed, not called, so the dialog is only created when the manager runs
            // this entry; the same ShowView is later passed to Remove on dismissal.
            Singleton<ViewPresentationManager>.Instance.Push(controller.ShowView, type);
        }

        private void ShowView()
        {
            Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
            
            ViewManagerRegistry.MainViewManager.Create<Dialog>("FullScreenAdDialog",
                (dialog) => {
                    // Stored before anything else, because OnDeviceOrientationChanged,
                    // LaunchOrInstall, Dismiss and OnViewDismiss all read _dialog.
                    _dialog = dialog;
                    
                    var fullScreenView = dialog.gameObject.GetComponent<FullScreenPromotionAdsView>();
                    fullScreenView.Configure(this);
                    dialog.SubscribeToViewEvents(this);
                    dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                    dialog.GetOrAddComponent<SnapshotRemovalBehavior>();

                    // Added only after the view is configured, so an orientation change cannot
                    // reach OnDeviceOrientationChanged before _dialog is set.
                    AddListeners();
                    
                    dialog.Show();
                });
        }

        #region Listeners
        private void AddListeners()
        {
            Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged += OnDeviceOrientationChanged;
        }

        private void RemoveListeners()
        {
            Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged -= OnDeviceOrientationChanged;
        }

        private void OnDeviceOrientationChanged()
        {
            // Repeats the Configure call made at creation; this controller carries both sprite
            // pairs, so the view is set up again for the new orientation.
            var fullScreenView = _dialog.gameObject.GetComponent<FullScreenPromotionAdsView>();
            fullScreenView.Configure(this);
        }

        #endregion

        #region IViewEventSubscriber
        public void LaunchOrInstall(PromotionAdDialog adDialog)
        {
            // Returns without action if the dialog was never created or no ad data is given; a
            // dialog without a PromotionAdsLauncher component also does nothing.
            if (_dialog == null || adDialog == null)
            {
                return;
            }

            var launcher = _dialog.GetComponent<PromotionAdsLauncher>();
            if (launcher != null)
            {
                launcher.LaunchOrInstall(adDialog.AppHandler, adDialog.InstallUrl);
            }
        }
        #endregion

        #region IViewDismissSubscriber
        public void OnViewDismiss(GameObject view)
        {
            if (Singleton<ViewPresentationManager>.Instance != null)
            {
                Singleton<ViewPresentationManager>.Instance.Remove(ShowView);
            }
            
            _dialog.UnsubscribeToViewEvents(this);
            
            // Dropping the orientation listener here stops the singleton from calling
            // OnDeviceOrientationChanged for a dialog that is gone.
            RemoveListeners();
        }

        public void Dismiss()
        {
            if (_dialog != null)
            {
                _dialog.Hide();
            }
        }
        #endregion

        #region Data members
        
        /// <summary>
        /// Set in ShowView's creation callback and null until then, which is what LaunchOrInstall
        /// and Dismiss check for.
        /// </summary>
        private Dialog _dialog;
        
        public Sprite backgroundSpritePortrait;
        public Sprite closeButtonSpritePortrait;
        
        public Sprite backgroundSpriteLandscape;
        public Sprite closeButtonSpriteLandscape;

        #endregion
    }
}
