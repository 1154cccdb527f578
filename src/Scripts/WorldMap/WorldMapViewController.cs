/*
 * Drives the world-map heads-up display. Present finds or creates the root view, hands this
 * controller to the view's WorldMapView through Configure, subscribes to game-context and
 * back-button events, and replaces the root. The view then polls this controller for energy, timer
 * and currency values and forwards its button presses to the store, login and inbox methods here.
 * Once the view finishes showing, the quest slider is presented if the player's level qualifies.
 * On dismissal the controller unsubscribes from the view and the events and cleans up the slider.
 */
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.UI;
using Belsavel.Game.UI;
using Belsavel.CurrencyShop;
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Audio;
using Belsavel.Core.AppConstants;
using Belsavel.Energy;
using Belsavel.Shop;

namespace Belsavel.Game
{
    /// <summary>
    /// Controller for the in game HUD. Implements behavior for all buttons-presses.
    /// </summary>
    public class WorldMapViewController : IViewEventSubscriber, IViewShowEndSubscriber, IViewDismissSubscriber
    {
        public Belsavel.CurrencyShop.FavorPackage favorPackage;

        private WorldMapView _worldMapView;
        private QuestsSliderViewController _questsSliderViewController;
        private MessageViewController _exitDialogController;

        public WorldMapViewController()
        {
            // The exit dialog is built once here, and every back-button press presents this same
            // instance. Its action callback quits the application.
            string exitButtonText = Singleton<AppStrings>.Instance.StringForKey("EXIT:BUTTON:EXIT");

            _exitDialogController = new MessageViewController(
                Singleton<AppStrings>.Instance.StringForKey("EXIT:HEADER:EXIT_GAME"),
                Singleton<AppStrings>.Instance.StringForKey("EXIT:BODY:EXIT_GAME"),
                "MessageDialog",
                exitButtonText,
                null,
                () => Application.Quit(),
                null,
                true
            );
        }

        /// <summary>
        /// This static entry point does nothing beyond calling ShowView on the given controller.
        /// </summary>
        public static void Present(WorldMapViewController controller)
        {
            controller.ShowView();
        }
        
        private void ShowView()
        {
            // Setup runs inside this callback, so _worldMapView stays null and no listeners exist
            // until the root view has been found or created.
            ViewManagerExtensions.FindOrCreate<RootView>(ViewManagerRegistry.NamedViewManager(ApplicationController.HUD_ROOT_VIEW_NAME), "WorldMapRootView",
                rootView =>  {
                    _worldMapView = rootView.GetComponent<WorldMapView>();
                    if (_worldMapView != null)
                    {
                        // Configure pushes the current currency, energy and timer to the view
                        // straight away instead of waiting for its first poll.
                        _worldMapView.Configure(this);
                    }
                    // Listeners are added on every ShowView and removed only in OnViewDismiss.
                    // Each show therefore needs a matching dismiss, or the handlers end up
                    // subscribed twice.
                    AddListeners();
                    rootView.SubscribeToViewEvents(this);
                    rootView.ReplaceRoot();
                }
            );
        }

        // IViewShowEndSubscriber interface
        public void OnViewShowEnd(GameObject view)
        {
            // The null check on _questsSliderViewController stops repeated show-end events from
            // presenting the slider a second time.
            if ((_questsSliderViewController == null) && (_worldMapView != null) && (_worldMapView.questSliderHolder != null))
            {
                PresentQuestSlider(_worldMapView.questSliderHolder);
            }
        }
        // IViewDismissSubscriber interface
        public void OnViewDismiss(GameObject view)
        {
            // If the dismissed view has no RootView, only listener removal and slider cleanup run.
            RootView rootView = view.GetComponent<RootView>();
            if (rootView != null)
            {
                rootView.UnsubscribeToViewEvents(this);
            }

            RemoveListeners();

            if (_questsSliderViewController != null)
            {
                _questsSliderViewController.Cleanup();
            }
        }

        #region Set Listeners

        private void AddListeners()
        {
            GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
            Singleton<AndroidBackButtonManager>.Instance.AndroidBackButtonPressedStack += HandleBackButtonPressed;
        }

        private void RemoveListeners()
        {
            GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
            Singleton<AndroidBackButtonManager>.Instance.AndroidBackButtonPressedStack -= HandleBackButtonPressed;
        }

        private void HandleBackButtonPressed()
        {
            // The same prebuilt dialog controller is presented immediately on each back press.
            MessageViewController.Present(_exitDialogController, ViewPresentation.Immediate);
        }

        /// <summary>
        /// Updates values for currency and energy.
        /// </summary>
        private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
        {
            // Any game-context update, whatever keys changed, refreshes every header value through
            // Configure.
            if (_worldMapView != null)
            {
                _worldMapView.Configure(this);
            }
        }

        #endregion

        public void ShowCurrencyStore()
        {
            // Each call creates a new shop controller set up to show favor packages, using the
            // dialog and item prefab names given below.
            CurrencyShopViewController viewController = new CurrencyShopViewController();
            viewController.dialogPrefabName = "CurrencyShopDialog";
            viewController.dialogLandscapePrefabName = "CurrencyShopDialogLandscape";
            viewController.normalItemViewPrefabName = "CurrencyItemView";
            viewController.saleItemViewPrefabName = "CurrencySaleItemView";
            viewController.productType = StoreProductType.FavorPackage;
            CurrencyShopViewController.Present(viewController, ViewPresentation.Immediate);
        }

        public void ShowEnergyStore()
        {
            Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();

            EnergyStoreViewController controller = new EnergyStoreViewController();
            controller.dialogName = "EnergyAskFriendDialog";

            // On purchase success
            controller.PostPurchaseSuccessAction = () =>
                {
                    ViewManagerExtensions.Create<Dialog>(ViewManagerRegistry.MainViewManager, "EnergyRefilledDialog",
                        dialog =>
                        {
                            // Both result dialogs get the same two behaviours; the only difference
                            // between them is the prefab name.
                            dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                            dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
                            dialog.Show();
                        }
                    );
                };

            // When Infinite Energy is purchased
            controller.PostInfiniteEnergySuccessAction = () =>
                {
                    ViewManagerExtensions.Create<Dialog>(ViewManagerRegistry.MainViewManager, "InfiniteEnergyDialog",
                        dialog =>
                        {
                            dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                            dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
                            dialog.Show();
                        }
                    );
                };

            EnergyStoreViewController.Present(controller);
        }

        public void PressedFacebookButton()
        {
            // If FB Connect, Link to Belsavel account
            AppFacebookHelper.Instance.Login(null);
        }

        public void PressedInboxButton()
        {
            // We open the facebook dialog
            SocialDialogHelper.ShowDialogWithType(SocialDialogType.Inbox, ViewPresentation.Immediate);
        }

        public void PresentQuestSlider(GameObject questSliderHolder)
        {
            // A MinLevelForQuests of zero or less turns quests off. Otherwise the player's level
            // must reach it: with a minimum of 5, level 5 qualifies and level 4 does not.
            if (Singleton<AppConstants>.Instance.MinLevelForQuests > 0 && Singleton<UserInfo>.Instance.Level >= Singleton<AppConstants>.Instance.MinLevelForQuests)
            {
                // The field is set only when the slider is actually presented, so OnViewShowEnd
                // tries again on later shows until the level qualifies.
                _questsSliderViewController = new QuestsSliderViewController();
                QuestsSliderViewController.Present(_questsSliderViewController, questSliderHolder);   
            }
        }

        public int GetCurrentEnergy()
        {
            return Singleton<EnergyManager>.Instance.Energy();
        }

        public bool IsInfiniteEnergyActive()
        {
            return Singleton<EnergyManager>.Instance.IsInfiniteEnergyActive();
        }

        public bool IsEnergyFull()
        {
            // Energy at or above the maximum counts as full, so a count over the cap also disables
            // the energy buy button in the view.
            return GetCurrentEnergy() >= Singleton<EnergyManager>.Instance.MaxEnergy();
        }

        public string GetFormattedEnergyCountdownString()
        {
            if (IsInfiniteEnergyActive())
            {
                // Infinite energy shows a countdown formatted by FormatTwoDigitDHMSString, while
                // regular energy shows minutes and seconds until the next refill.
                int seconds = Singleton<EnergyManager>.Instance.TimeUntilInfiniteEnergyStop();
                var time = TimeUtils.FormatTwoDigitDHMSString(seconds);
                return string.Format(Singleton<AppStrings>.Instance.StringForKey("INFINITE_ENERGY:ENDS_IN_SHORT"), time);
            }
            else
            {
                int seconds = Singleton<EnergyManager>.Instance.TimeUntilNextEnergy();
                // With zero seconds left this returns an empty string, which the view still
                // assigns to its timer text whenever energy is not full.
                if (seconds == 0)
                {
                    return string.Empty;
                }
                var time = TimeSpan.FromSeconds(seconds);
                // Only the Minutes and Seconds components are passed to the format; for example,
                // 125 seconds gives 2 and 5.
                return string.Format(Singleton<AppStrings>.Instance.StringForKey("ENERGY_RECOVER_TIME"), time.Minutes, time.Seconds);
            }
        }

        public int GetCurrentCurrency()
        {
            // The currency shown in the header is the user's favor amount.
            return Singleton<UserInfo>.Instance.FavorAmount;
        }
    }
}
