/*
 * Drives the end-of-level dialogs: Present shows a win dialog, a lose dialog, or a one-time
 * extra-moves upsell when a lost level has an upsell item. Each dialog is created asynchronously
 * by the main view manager and configured with this controller, which its views call back into for
 * score text, character art, replays, exiting to the map, extra-move purchases and the currency
 * shop. The current dialog is held in _dialog; win and lose dialogs subscribe to view events and
 * to back-button and orientation events, and after a rotation the controller re-presents itself
 * once the old dialog is dismissed.
 */
namespace Belsavel.Game
{
    using UnityEngine;
    using System.Collections;
    
    using Belsavel.Game;
    using Belsavel.Core;
    using Belsavel.Core.Context;
    using Belsavel.Energy;
    using Belsavel.Boosts;
    using Belsavel.Game.Boosts;
    using Belsavel.Game.ChangeEvents;
    using Belsavel.Game.UI;
    using Belsavel.Puzzle;
    using Belsavel.UI;
    using Belsavel.Shop;
    using Belsavel.Levels;
    
    public class LevelCompletionViewController: IViewEventSubscriber, IViewShowBeginSubscriber, IViewShowEndSubscriber, IViewDismissSubscriber
    {
        /// <summary>
        /// The score count-up runs over _scoreTime seconds in _scoreInterval steps, so 2 / 0.05
        /// gives about 40 text updates.
        /// </summary>
        const float _scoreTime = 2;
        const float _scoreInterval = .05f;
        /// <summary>
        /// Delay before RestoreDialog's coroutine sets the dialog active again.
        /// </summary>
        const float _enableDialogDelay = .5f;

        /// <summary>
        /// The dialog currently shown; set in each Create callback and used by hiding, back-button,
        /// rotation, replay and shop handling.
        /// </summary>
        Dialog _dialog;

        /// <summary>
        /// Set once the upsell dialog is created; keeps later ShowView calls off the upsell path
        /// and makes RestoreDialog restart the upsell currency coroutine.
        /// </summary>
        bool _didUpsell;
        /// <summary>
        /// Set by an orientation change; OnViewDismiss then re-presents this controller so the
        /// dialog is rebuilt for the new orientation.
        /// </summary>
        bool _isRotating;
        /// <summary>
        /// Becomes true only when StopRecordingIfNeeded stops an active recording; gates the
        /// replay-kit button.
        /// </summary>
        bool _didRecordReplayKit;

        LevelWinView _levelWinView;
        LevelLoseView _levelLoseView;

        /// <summary>
        /// These public fields are filled by LevelCompletion before Present is called.
        /// </summary>
        public AppLevelDataMessage appLevelData;
        public int stars;
        public bool levelWon;
        public bool enableReplayButton;
        public int score;
        public string levelCompleteAnimationPrefabName;
        public bool impossibleGame;
        public IAppWinCondition winCondition;

        /// <summary>
        /// _displayedScore and _totalTime persist across UpdateScore calls, so a second call
        /// continues from the value already reached.
        /// </summary>
        WaitForSeconds _waitForScoreUpdate;
        int _displayedScore = 0;
        float _totalTime = 0f;

        BoostExtraMoves _boost;
        /// <summary>
        /// Builds the boost lazily on first read, loading its item from
        /// appLevelData.endGameUpsellItemId, so appLevelData must be set first; a null Item is how
        /// ShowView detects that no upsell exists.
        /// </summary>
        public BoostExtraMoves ExtraMovesBoost { 
            get { 
                if(_boost == null)
                {
                    _boost = new BoostExtraMoves();
                    _boost.Item = AppItemList.Instance.LoadById(appLevelData.endGameUpsellItemId);
                }                
                return _boost;
            } 
            set { 
                _boost = value; 
            } 
        }

        public static void Present(LevelCompletionViewController controller)
        {
            controller.ShowView ();
        }
        
        /// <summary>
        /// A win always shows the win view; a loss shows the plain lose view when there is no
        /// upsell item, the upsell was already shown or the game is flagged impossible, and the
        /// upsell otherwise.
        /// </summary>
        void ShowView()
        {
            if (levelWon)
            {
                ShowWinView();
            }
            else if (ExtraMovesBoost.Item == null || _didUpsell || impossibleGame)
            {
                ShowLoseView();
            }
            else
            {
                ShowUpsellView();
            }
        }
        
        void ShowWinView()
        {
            // Each Show method snapshots the main canvas before creating its dialog and adds
            // SnapshotRemovalBehavior to that dialog.
            Belsavel.UI.Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
            
            // The prefab follows the current orientation, which is why a rotation rebuilds the
            // dialog.
            string dialogName = DeviceUtils.IsGamePortraitOrientation() ? "LevelWinDialog" : "LevelWinDialogLandscape";
            ViewManagerRegistry.MainViewManager.Create<Dialog> (dialogName, delegate (Dialog dialog) {
                _dialog = dialog;
                // _levelWinView is assigned before Show because OnViewShowBegin and OnViewShowEnd
                // skip their work while it is null.
                _levelWinView = dialog.gameObject.GetComponent<LevelWinView>();
                _levelWinView.Configure(this);
                dialog.SubscribeToViewEvents(this);
                dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
                AddListeners();
                dialog.Show();
                _levelWinView.UpdateScore();
            });
        }

        void ShowUpsellView()
        {
            Belsavel.UI.Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
            
            // The upsell dialog uses one prefab for both orientations and neither subscribes to
            // view events nor adds listeners, so dismiss, rotation and back-button handlers are
            // not wired for it.
            ViewManagerRegistry.MainViewManager.Create<Dialog> ("LevelLoseUpsellDialog", delegate (Dialog dialog) {
                _dialog = dialog;
                var view = dialog.gameObject.GetComponent<LevelLoseUpsellView>();
                dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
                _didUpsell = true;
                dialog.Show();
                view.Configure(this);
                view.StartUpdateCurrencyCoroutine();
            });
        }

        void ShowLoseView()
        {
            Belsavel.UI.Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();

            string dialogName = DeviceUtils.IsGamePortraitOrientation() ? "LevelLoseDialog" : "LevelLoseDialogLandscape";
            ViewManagerRegistry.MainViewManager.Create<Dialog> (dialogName, delegate (Dialog dialog) {
                _dialog = dialog;
                _levelLoseView = dialog.gameObject.GetComponent<LevelLoseView>();
                _levelLoseView.Configure(this);
                dialog.SubscribeToViewEvents(this);
                dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
                AddListeners();
                dialog.Show();
            });
        }

        public void OnViewDismiss (GameObject view)
        {
            // Handlers are removed before any re-present, so the rebuilt dialog's AddListeners
            // does not leave duplicate subscriptions.
            var dialog = view.GetComponent<Dialog>();
            dialog.UnsubscribeToViewEvents(this);
            RemoveListeners();
            if (_isRotating) {
                // Present reruns ShowView with the same state: a won level returns to the win view
                // and a lost one follows the upsell rules again.
                LevelCompletionViewController.Present (this);
                _isRotating = false;
            }
        }

        public void OnViewShowBegin (GameObject view)
        {
            // The leaderboard is set up on whichever view exists; when levelWon is false only
            // _levelLoseView is considered.
            if (levelWon && _levelWinView != null) {
                if (_levelWinView.leaderboardView != null) {
                    SetupLeaderboard(_levelWinView.leaderboardView);
                }
            } else if (_levelLoseView != null) {
                if (_levelLoseView.leaderboardView != null) {
                    SetupLeaderboard(_levelLoseView.leaderboardView);
                }
            }
        }

        public void OnViewShowEnd (GameObject view)
        {
            if(levelWon && _levelWinView != null)
            {
                // The character animation coroutine runs on the win view only after its show has
                // finished.
                _levelWinView.StartCoroutine(_levelWinView.PlayCharacterAnimation());
            }
        }

        void AddListeners ()
        {
            AndroidBackButtonManager.Instance.AndroidBackButtonPressedStack += OnAndroidBackButtonPressed;
            DeviceOrientationEventManager.Instance.DeviceOrientationChanged += OnDeviceOrientationChanged;
        }

        void RemoveListeners ()
        {
            AndroidBackButtonManager.Instance.AndroidBackButtonPressedStack -= OnAndroidBackButtonPressed;
            DeviceOrientationEventManager.Instance.DeviceOrientationChanged -= OnDeviceOrientationChanged;
        }

        /// <summary>
        /// Back on the upsell dialog declines the moves through LoseLevel; on a won level it exits
        /// to the map opening the next level, and on a lost one it exits without that.
        /// </summary>
        void OnAndroidBackButtonPressed ()
        {
            if(_dialog != null)
            {
                if (_dialog.gameObject.HasComponent<LevelLoseUpsellView>()) {
                    LoseLevel ();
                } else if (levelWon) {
                    ExitToMap (true);
                } else {
                    ExitToMap (false);
                }
            }
        }

        /// <summary>
        /// Only flags the rotation and hides the dialog without animation; the rebuild waits for
        /// OnViewDismiss.
        /// </summary>
        void OnDeviceOrientationChanged ()
        {
            // hide current dialog
            if (_dialog != null) { 
                _dialog.GetOrAddComponent<DialogHideWithoutAnimation> ();
            }
            _isRotating = true;
        }

        public bool ShouldShowReplayKitButton ()
        {
            // Needs both replay-kit availability for this level id and a recording stopped by
            // StopRecordingIfNeeded.
            return ReplayKitUtils.IsReplayKitAvailable (appLevelData.LevelData.levelId) && _didRecordReplayKit;
        }
        
        public void StopRecordingIfNeeded()
        {
            if (ReplayKitUtils.IsCurrentlyRecording ()) {
                ReplayKitUtils.StopRecording (false);
                _didRecordReplayKit = true;
            }
        }
        
        public void DiscardRecording()
        {
            ReplayKitUtils.DiscardRecording ();
        }
        
        public void ShowReplayPreview()
        {
            ReplayKitUtils.ShowReplayPreview ();
        }
        
        public int GetStarsCompleted()
        {
            return stars;
        }
        
        public string GetLevelCharacterImage()
        {
            // Happy or sad art is picked by level type; unlisted types fall back to the penguin
            // images.
            LevelType levelType = appLevelData.appLevel.goal.levelType;

            switch(levelType)
            {
                case LevelType.Recipe:
                return levelWon ? "character_penguin_happy.png" : "character_penguin_sad.png";
                case LevelType.Boss:
                return levelWon ? "character_yeti_happy.png" : "character_yeti_sad.png";
                case LevelType.Glass:
                return levelWon ? "character_cat_happy.png" : "character_cat_sad.png";
                case LevelType.Drop:
                return levelWon ? "character_walrus_happy.png" : "character_walrus_sad.png";
                default:
                return levelWon ? "character_penguin_happy.png" : "character_penguin_sad.png";
            }
        }

        public int GetLevelNumber ()
        {
            return appLevelData.levelData.levelId;
        }

        public string GetScoreText()
        {
            // Format n0 adds group separators with no decimals using the current culture, so 12345
            // shows as 12,345 in English.
            return string.Format("{0:n0}", _displayedScore);
        }

        public float GetExtraMovesCount()
        {
            return ExtraMovesBoost.Item.bonusAmount;
        }

        public int GetExtraMovesCost()
        {
            return ExtraMovesBoost.Item.favorCost;
        }

        public IEnumerator AddMovesAfterFrame()
        {
            // wait a frame for the facebook initial login bonus popup to show
            yield return null;
            AddMoves();
        }

        /// <summary>
        /// The dialog is hidden first; one extra-moves boost is then bought, success resumes play,
        /// and error or cancel falls back to LoseLevel. An ExtraMovesItemId of 0 skips the purchase
        /// and goes to LoseLevel.
        /// </summary>
        public void AddMoves()
        {
            _dialog.Hide();
            
            if (AppConstants.Instance.ExtraMovesItemId == 0)
            {
                LoseLevel();
                return;
            }

            IBoost boost = BoostController.Instance.GetBoostForItemId(AppConstants.Instance.ExtraMovesItemId);
            BoostController.Instance.PurchaseBoost(boost, 1, () => {
                AppGameController.Instance.ContinuePlaying();
            }, () => {
                LoseLevel();
            }, () => {
                LoseLevel();
            });
        }

        /// <summary>
        /// Reruns ShowView, which after an upsell has _didUpsell set and so shows the plain lose
        /// view, then reports the loss to the game controller.
        /// </summary>
        public void LoseLevel()
        {
            if(_dialog != null)
            {
                _dialog.Hide();
            }
            ShowView();
            AppGameController.Instance.LoseLevel();
        }

        public bool CanPlayLevel()
        {
            // Example: energy 5 with a level cost of 5 can play; infinite energy passes regardless
            // of the count.
            return EnergyManager.Instance.IsInfiniteEnergyActive() || EnergyManager.Instance.Energy() >= appLevelData.levelData.energyCost;
        }

        public void ReplayLevel(bool won)
        {
            // Only a lost replay checks energy; out of energy opens the energy store, where a
            // purchase or infinite energy replays and an error or cancel exits to the map.
            if (!won && !CanPlayLevel()) {

                EnergyStoreViewController controller = new EnergyStoreViewController();
                controller.dialogName = "OutOfEnergyDialog";
                controller.PostPurchaseSuccessAction = () => {
                    DoReplay(won);
                };
                controller.PostInfiniteEnergySuccessAction = () => {
                    DoReplay(won);
                };
                
                controller.PostPurchaseErrorAction = () => {
                    ExitToMap(false);
                };
                
                controller.PostPurchaseCancelAction = () => {
                    ExitToMap(false);
                };
                EnergyStoreViewController.Present(controller);
            }
            else
            {
                DoReplay(won);
            }
        }
        
        void DoReplay(bool won)
        {
            if(_dialog != null)
            {
                // The dialog gets DialogHideWithoutAnimation with a 0.3 second destruction delay
                // before the state jump and transition to the level.
                _dialog.gameObject.AddComponent<DialogHideWithoutAnimation>().destructionDelay = .3f;
            }
            DiscardRecording ();
            AppGameController.Instance.JumpToEntryState();
            ApplicationController.Instance.TransitionToGame(appLevelData.levelData.levelId, -1);
        }

        public void ExitToMap(bool openLevelSelection)
        {
            DiscardRecording ();
            if(_dialog != null)
            {
                _dialog.gameObject.AddComponent<DialogHideWithoutAnimation>().destructionDelay = .3f;
            }
            // navigate to map, if won open level selection
            int levelId = 0;
            // Example: winning level 12 passes 13 to TransitionToMap; without level selection 0 is
            // passed.
            if (openLevelSelection) {
                levelId = GetLevelNumber () + 1;
            }
            ApplicationController.Instance.TransitionToMap (levelId);
        }

        public void FacebookConnectAndAddMoves()
        {
            // Moves are added only if login invokes this callback and the dialog still exists to
            // run the coroutine.
            AppFacebookHelper.Instance.Login(() => {
                if(_dialog != null)
                {
                    _dialog.StartCoroutine(AddMovesAfterFrame());
                }
            });
        }

        public void SetupLeaderboard(LevelsLeaderboardView leaderboardView)
        {
            AppFacebookHelper.Instance.SetupLeaderboard(leaderboardView, appLevelData.levelData.levelId);
        }

        /// <summary>
        /// Each step adds _scoreInterval to _totalTime and shows that fraction of _scoreTime times
        /// score; with score 1000, after 20 steps, about 1 second, it shows roughly 500. Mathf.Min
        /// caps the fraction at 1 so the loop ends, and a score of 0 or less never enters it.
        /// </summary>
        public IEnumerator UpdateScore(FontController scoreText)
        {
            _waitForScoreUpdate = new WaitForSeconds(_scoreInterval);
            while(_displayedScore < score)
            {
                _totalTime += _scoreInterval;
                _displayedScore = (int)(Mathf.Min(1f, _totalTime/_scoreTime) * score);
                scoreText.text = GetScoreText();
                yield return _waitForScoreUpdate;
            }
        }

        public void ShowCurrencyShop()
        {
            // The dialog is deactivated while the shop is open; success, cancel and error each
            // call RestoreDialog.
            _dialog.gameObject.SetActive(false);
            CurrencyShopViewController controller = new CurrencyShopViewController();
            controller.dialogPrefabName = "CurrencyShopDialog";
            controller.dialogLandscapePrefabName = "CurrencyShopDialogLandscape";
            controller.normalItemViewPrefabName = "CurrencyItemView";
            controller.saleItemViewPrefabName = "CurrencySaleItemView";
            controller.productType = StoreProductType.FavorPackage;
            
            controller.PostPurchaseSuccessAction = RestoreDialog;
            controller.PostPurchaseCancelAction = RestoreDialog;
            controller.PostPurchaseErrorAction = RestoreDialog;
            CurrencyShopViewController.Present(controller, ViewPresentation.Immediate);
        }
        
        void RestoreDialog()
        {
            if ( _dialog != null )
            {
                _dialog.gameObject.SetActive(true);
                // Activation must come first, since Unity cannot start a coroutine on an inactive
                // object; the coroutine then sets it active again after _enableDialogDelay.
                _dialog.StartCoroutine(EnableDialogWithDelay(_dialog, _enableDialogDelay));
                if (_didUpsell)
                {
                    // Deactivating a GameObject stops coroutines running on it, so the upsell
                    // view's currency coroutine is started again.
                    var view = _dialog.gameObject.GetComponent<LevelLoseUpsellView>();
                    view.StartUpdateCurrencyCoroutine();
                }
            }
        }
        
        public IEnumerator EnableDialogWithDelay(Dialog dialog, float delay)
        {
            yield return new WaitForSeconds(delay);
            dialog.gameObject.SetActive(true);
        }
    }
}
