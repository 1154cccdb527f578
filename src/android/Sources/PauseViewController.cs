/*
 * Runs the pause dialog for a level: Present opens the dialog and pauses the game, and
 * AttemptToExit replays the level or leaves it. Leaving either goes straight through, adding the
 * level's energy cost back, or first asks for confirmation. Replaying checks energy and may open
 * the energy store, whose outcome leads to a replay or to the map. Closing the dialog unpauses the
 * game through OnViewDismiss, which depends on the subscription made when the dialog was created.
 */
using Belsavel.UI;
using Belsavel.UI.Snapshotter;
using Belsavel.Core;
using Belsavel.Energy;
using Belsavel.Game.UI;

namespace Belsavel.Game {

    public class PauseViewController : IViewEventSubscriber, IViewDismissSubscriber
    {
        /// <summary>
        /// Both public fields are set by the creator before Present; levelDataMessage supplies the
        /// level id and energy cost used here.
        /// </summary>
        public bool requireConfirmation;
        public AppLevelDataMessage levelDataMessage;

        private Dialog _dialog;

        //--------------------------------------------------------------------------------
        public static void Present(PauseViewController controller)
        {
            controller.ShowView();
        }

        //--------------------------------------------------------------------------------
        private void ShowView()
        {
            MainCanvasSnapshotter.PauseAndDisplay();
            // The dialog is created asynchronously, so _dialog stays null until this callback
            // runs; DoReplay and ExitToMap check for that.
            ViewManagerRegistry.MainViewManager.Create<Dialog>("LevelPauseDialog", delegate(Dialog dialog)
            {
                _dialog = dialog;

                Singleton<AppGameController>.Instance.SetPaused(true);

                var dialogView = dialog.gameObject.GetComponent<PauseView>();
                dialogView.Configure(this);
                // Subscribing here is what makes OnViewDismiss run, undoing the SetPaused(true)
                // above.
                dialog.SubscribeToViewEvents(this);
                dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
                dialog.Show();
            });
        }

        //--------------------------------------------------------------------------------
        public void AttemptToExit(bool replayLevel)
        {
            // With infinite energy or no confirmation required, the level's energy cost is added
            // back before leaving; the confirmed path below calls ExitToMap or ReplayLevel without
            // adding it.
            if (Singleton<EnergyManager>.Instance.IsInfiniteEnergyActive()
                || !requireConfirmation)
            {
                Singleton<EnergyManager>.Instance.AddToEnergy(levelDataMessage.LevelData.energyCost, false);

                if (replayLevel)
                {
                    ReplayLevel();
                }
                else
                {
                    ExitToMap();
                }
            }
            else
            {
                var confirmCallback = new Callback(ExitToMap);
                if (replayLevel)
                {
                    confirmCallback = new Callback(ReplayLevel);
                }

                GenericConfirmationViewController.Present(
                    new GenericConfirmationViewController
                    {
                        confirmPositive = confirmCallback,
                        dialogName = "ExitLevelConfirmationDialog"
                    });
            }
        }

        //--------------------------------------------------------------------------------
        void ReplayLevel()
        {
            // Opens the store only when energy is finite and short, e.g. 3 energy against a cost
            // of 5; a purchase or infinite-energy success replays, while an error or cancel goes
            // to the map.
            if (!Singleton<EnergyManager>.Instance.IsInfiniteEnergyActive()
                && Singleton<EnergyManager>.Instance.Energy() < levelDataMessage.LevelData.energyCost)
            {
                var energyStoreViewController = new EnergyStoreViewController();
                energyStoreViewController.dialogName = "OutOfEnergyDialog";
                energyStoreViewController.PostPurchaseSuccessAction = delegate
                {
                    DoReplay();
                };

                energyStoreViewController.PostInfiniteEnergySuccessAction = delegate
                {
                    DoReplay();
                };

                energyStoreViewController.PostPurchaseErrorAction = delegate
                {
                    ExitToMap();
                };

                energyStoreViewController.PostPurchaseCancelAction = delegate
                {
                    ExitToMap();
                };

                EnergyStoreViewController.Present(energyStoreViewController);
            }
            else
            {
                DoReplay();
            }
        }

        //--------------------------------------------------------------------------------
        void DoReplay()
        {
            if (_dialog != null)
            {
                // Hides the pause dialog without its animation, with a destruction delay of 0.3,
                // before leaving the level.
                _dialog.gameObject.GetOrAddComponent<DialogHideWithoutAnimation>().destructionDelay = 0.3f;
            }

            Singleton<AppGameController>.Instance.UpdateUserAfterGame(false);
            Singleton<ApplicationController>.Instance.TransitionToGame(levelDataMessage.levelData.levelId, -1);
        }

        //--------------------------------------------------------------------------------
        void ExitToMap()
        {
            // Passes 0 as the level id to TransitionToMap.
            ExitToMap(0);
        }

        //--------------------------------------------------------------------------------
        void ExitToMap(int levelId)
        {
            // A recording in progress is stopped and discarded before leaving for the map.
            if (ReplayKitUtils.IsReplayKitAvailable(levelDataMessage.levelData.levelId)
                && ReplayKitUtils.IsCurrentlyRecording())
            {
                ReplayKitUtils.StopAndDiscardRecording(false);
            }

            if (_dialog != null)
            {
                _dialog.gameObject.GetOrAddComponent<DialogHideWithoutAnimation>().destructionDelay = 0.3f;
            }

            Singleton<AppGameController>.Instance.UpdateUserAfterGame(false);
            Singleton<ApplicationController>.Instance.TransitionToMap(levelId);
        }

        //--------------------------------------------------------------------------------
        public void OnViewDismiss(UnityEngine.GameObject view)
        {
            Singleton<AppGameController>.Instance.SetPaused(false);
            // Uses _dialog, which is set once the dialog exists, to drop this subscriber.
            _dialog.UnsubscribeToViewEvents(this);
        }
    }
}
