/*
 * Runs the puzzle screen's HUD. Present queues ShowView, which destroys any earlier root and
 * recipe views and asks the HUD view manager to create a root view for the current orientation;
 * that view arrives later in the SetupRootView callback. When the view has finished showing,
 * OnViewShowEnd subscribes to game, orientation, boost and back-button events, and OnViewDismiss
 * removes them and resets the loaded effects. Each game update reconfigures the views and plays a
 * sound for new stars. On boss levels it starts, blasts or dissipates blizzard particles based on
 * the moves left before a boss toss. The gameplay region gives the views read-only level, score
 * and boss data from puzzleGame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Belsavel.StaticData;
using Belsavel.UI;
using Belsavel.Core;
using Belsavel.Game.UI;
using Belsavel.Puzzle;
using Belsavel.Puzzle.Mechanics;
using Belsavel.Networking;
using Belsavel.Core.ExtensionMethods;
using Belsavel.Audio;

namespace Belsavel.Game
{
    /// <summary>
    /// puzzleGame must be set before presenting, because SetupRootView reads its level data for the
    /// in-game boost item ids.
    /// </summary>
    public class PuzzleViewController : IViewEventSubscriber, IViewShowEndSubscriber, IViewDismissSubscriber
    {
        public AppPuzzleGame puzzleGame;
        RootView _rootView;
        PuzzleView _puzzleView;
        /// <summary>
        /// Kept in the same order as the level's recipe messages. An entry stays null until its
        /// prefab finishes loading, so every reader skips nulls.
        /// </summary>
        List<PuzzleRecipeView> _recipeViews = new List<PuzzleRecipeView>();
        BoostsViewController _boostsViewController;

        public static event Action<RootView> OnPuzzleViewInitialized = delegate { };

        public const string SFX_SCORE_STAR = "sfx_score_star.wav";

        /// <summary>
        /// The Loaded flags mean a load has been requested. The particle arrays are filled only
        /// when the load callback runs, so a play or stop call made between the two does nothing
        /// visible.
        /// </summary>
        bool _blizzardStartLoaded = false;
        bool _blizzardBlastLoaded = false;
        ParticleSystem[] _blizzardStartParticleSystems = null;
        ParticleSystem[] _blizzardBlastParticleSystems = null;
        /// <summary>
        /// True from the move before a boss toss until the toss resolves or the game reinitializes.
        /// OnViewShowEnd reads it to restart the effect on a rebuilt view.
        /// </summary>
        bool _showingBlizzard = false;
        /// <summary>
        /// Highest star count seen so far. The star sound plays only when the count rises above it,
        /// not on every update.
        /// </summary>
        int _starCounter = 0;
        /// <summary>
        /// Set by an orientation change and cleared at the end of OnViewShowEnd. While it is set,
        /// the dismiss/show pair keeps the staged boost selection and leaves the back-button
        /// handler subscribed.
        /// </summary>
        bool _rotatingRefresh = false;

        public static void Present(PuzzleViewController controller)
        {
            // OnViewDismiss later removes ShowView from this same manager by delegate.
            ViewPresentationManager.Instance.Push(controller.ShowView, ViewPresentation.Immediate);
        }

        void ShowView()
        {
            // Destroys recipe views left from an earlier show, so a re-present (for example after
            // rotation) starts with an empty list that SetupRecipeViews refills.
            foreach (PuzzleRecipeView recipeView in _recipeViews)
            {
                if (recipeView != null)
                {
                    UnityEngine.Object.Destroy(recipeView.gameObject);
                }
            }

            _recipeViews.Clear();

            if (_rootView != null)
            {
                UnityEngine.Object.Destroy(_rootView.gameObject);
                _rootView = null;
            }

            string viewName = DeviceUtils.IsGamePortraitOrientation() ? "PuzzleRootView" : "PuzzleRootView-Landscape";
            // Creation finishes in the SetupRootView callback, not during this call.
            ViewManagerRegistry.NamedViewManager(ApplicationController.HUD_ROOT_VIEW_NAME).Create<RootView>(viewName, SetupRootView);
        }

        void SetupRootView(RootView rootView)
        {
            // If a root is still held when the callback arrives, it is destroyed so only the
            // newest root remains.
            if (_rootView != null)
            {
                UnityEngine.Object.Destroy(_rootView.gameObject);
            }
            _rootView = rootView;
            rootView.SubscribeToViewEvents(this);

            // When the game controller is inactive the root is only hidden. No puzzle view, boosts
            // or init event is set up, so _puzzleView and _boostsViewController keep their
            // previous values.
            if (!AppGameController.Instance.isActiveAndEnabled)
            {
                _rootView.Hide();
            }
            else
            {
                _puzzleView = rootView.GetComponent<PuzzleView>();
                _puzzleView.Configure(this);

                rootView.ReplaceRoot();

                // AddListeners subscribes this controller's callback to BoostController, so it has
                // to exist before the view finishes showing.
                _boostsViewController = new BoostsViewController
                {
                    boostsHolder = _puzzleView.boostsHolder,
                    boostPurchaseViewPrefabName = DeviceUtils.IsGamePortraitOrientation() ? "BoostInGamePurchaseView" : "BoostInGamePurchaseViewLandscape",
                    boostViewPrefabName = "PuzzleBoostView",
                    itemIds = puzzleGame.levelData.inGameItemIds
                };

                _boostsViewController.IsInGame = true;

                BoostsViewController.Present(_boostsViewController);

                OnPuzzleViewInitialized(_rootView);
            }
        }

        public bool IsBossMode()
        {
            return AppGameController.Instance.IsBossMode();
        }

        public void StartBlizzard()
        {
            // The first call starts loading the effect prefab under the puzzle view. Later calls
            // replay the particle systems captured from it, but only once that load has completed.
            if (_blizzardStartLoaded == false)
            {
                _blizzardStartLoaded = true;

                var bossBlizzardStartName = AssetRegistry.Instance.GetAssetName("BOSS_BLIZZARD_START");

                PrefabLoader.InstantiateOnObject(_puzzleView.gameObject, bossBlizzardStartName, delegate(GameObject loadedObject)
                {
                    // Scale and position differ by orientation to fit each layout.
                    if (DeviceUtils.IsGamePortraitOrientation())
                    {
                        loadedObject.transform.localScale = new Vector3(50f, 50f, 50f);
                        loadedObject.transform.localPosition = new Vector3(280, 240, 0); 
                    }
                    else
                    {
                        loadedObject.transform.localScale = new Vector3(125f, 125f, 50f);
                        loadedObject.transform.localPosition = new Vector3(214f, -371f, 0);
                    }
                    // Moves the whole loaded hierarchy onto the UI layer.
                    loadedObject.SetLayerRecursively("UI");
                    _blizzardStartParticleSystems = loadedObject.GetComponentsInChildren<ParticleSystem>();
                });
            }
            else if (_blizzardStartParticleSystems != null)
            {
                PlayParticleSystems(_blizzardStartParticleSystems);
            }

            // These sounds play on every call, whether or not the effect has loaded yet.
            AudioController.Instance.PlaySFX("sfx_boss_cold.wav", 1.0f);
            AudioController.Instance.PlaySFX("sfx_wind_light.wav", 0.6f);
        }

        /// <summary>
        /// Only switches emission off, so particles already alive play out. StopBlizzard, by
        /// contrast, stops the systems and clears their particles at once.
        /// </summary>
        public void DissipateBlizzard() {
            if (_blizzardStartParticleSystems != null) {
               StopEmittingParticleSystems(_blizzardStartParticleSystems);
            }
        }

        public void StopBlizzard(bool paused = true)
        {
            if (_blizzardStartParticleSystems != null)
            {
                StopParticleSystems(_blizzardStartParticleSystems);
            }
        }

        public void BlastBlizzard()
        {
            // Follows the same load-once, replay-later pattern as StartBlizzard, but for the blast
            // prefab.
            if (_blizzardBlastLoaded == false)
            {
                _blizzardBlastLoaded = true;

                var bossBlizzardBlastName = AssetRegistry.Instance.GetAssetName("BOSS_BLIZZARD_BLAST");

                PrefabLoader.InstantiateOnObject(_puzzleView.gameObject, bossBlizzardBlastName, delegate(GameObject loadedObject)
                {                     
                    // The blast uses one scale and position in both orientations.
                    loadedObject.transform.localScale = new Vector3(50f, 50f, 50f);
                    loadedObject.transform.localPosition = new Vector3(120f, 100f, 0);
                    loadedObject.SetLayerRecursively("UI");
                    _blizzardBlastParticleSystems = loadedObject.GetComponentsInChildren<ParticleSystem>();
                });
            }
            else if (_blizzardBlastParticleSystems != null)
            {
                PlayParticleSystems(_blizzardBlastParticleSystems);
            }

            AudioController.Instance.PlaySFX("sfx_wind_heavy.wav", 1.0f);
        }

        public void StopParticleSystems(ParticleSystem[] systems)
        {
            foreach (var system in systems)
            {
                // Stop followed by Clear removes live particles too, so the effect vanishes
                // immediately.
                system.Stop();
                system.Clear();
            }
        }

        public void PlayParticleSystems(ParticleSystem[] systems)
        {
            foreach (var system in systems)
            {
                // Emission is turned back on first, because DissipateBlizzard may have turned it
                // off.
                system.enableEmission = true;
                system.Play();
            }
        }

        public void StopEmittingParticleSystems(ParticleSystem[] systems)
        {
            foreach (var system in systems)
            {
                system.enableEmission = false;
            }
        }

        public void OnViewShowEnd(GameObject view)
        {
            // Subscriptions are added only once showing has ended. Each one is paired with a
            // removal in RemoveListeners during OnViewDismiss.
            AddListeners();

            if (_showingBlizzard)
            {
                // The rebuilt view needs the effect again. The dismiss reset the loaded flags, so
                // this starts a fresh load.
                StartBlizzard();
            }

            var loginSplash = GameObject.FindGameObjectWithTag("LoginSplash");

            if (loginSplash != null)
            {
                // A login splash still on screen is given a component that fades it out and
                // destroys it.
                loginSplash.GetOrAddComponent<FadeOutAndSelfDestruct>();
            }

            // The rotation rebuild is complete, so normal dismiss behaviour applies again.
            _rotatingRefresh = false;
        }

        public void OnViewDismiss(GameObject view)
        {
            RemoveListeners();

            if (_boostsViewController != null)
            {
                _boostsViewController.Cleanup();
            }

            // During a rotation rebuild the pending boost selection is kept. Any other dismiss
            // clears it.
            if (!_rotatingRefresh)
            {
                BoostController.Instance.StageBoostPendingSelection(null);
            }

            var rootView = view.GetComponent<RootView>();
            if (rootView != null)
            {
                rootView.UnsubscribeToViewEvents(this);
            }

            if (puzzleGame != null && puzzleGame.recipeIngredientViews != null)
            {
                // The ingredient map points at transforms of recipe views that are going away.
                // OnGameUpdated rebuilds it when it is empty.
                puzzleGame.recipeIngredientViews.Clear();
            }

            if (ViewPresentationManager.Instance != null)
            {
                ViewPresentationManager.Instance.Remove(ShowView);
            }

            if (_recipeViews != null)
            {
                _recipeViews.Clear();
            }

            _boostsViewController = null;

            // Resetting these makes the next StartBlizzard or BlastBlizzard load its prefab again
            // under the new puzzle view.
            _blizzardStartLoaded = false;
            _blizzardBlastLoaded = false;
            _blizzardStartParticleSystems = null;
            _blizzardBlastParticleSystems = null;
        }

        void AddListeners()
        {
            AppGameController.OnGameControllerInitialized += OnGameInitialized;
            AppGameController.OnGameControllerPuzzleGameUpdated += OnGameUpdated;
            DeviceOrientationEventManager.Instance.DeviceOrientationChanged += OnDeviceOrientationChanged;

            BoostController.Instance.OnBoostsUpdatedEvent += _boostsViewController.OnBoostsUpdatedCallback;

            // During a rotation rebuild the back-button handler was never removed, so adding it
            // again would subscribe it twice.
            if (!_rotatingRefresh)
            {
                AndroidBackButtonManager.Instance.AndroidBackButtonPressedStack += OnAndroidBackButtonPressed;
            }
        }

        void RemoveListeners()
        {
            AppGameController.OnGameControllerInitialized -= OnGameInitialized;
            AppGameController.OnGameControllerPuzzleGameUpdated -= OnGameUpdated;

            // Each removal is guarded because the singletons or the boosts controller may be null
            // at this point.
            if ((BoostController.Instance != null) && (_boostsViewController != null))
            {
                BoostController.Instance.OnBoostsUpdatedEvent -= _boostsViewController.OnBoostsUpdatedCallback;
            }

            if (DeviceOrientationEventManager.Instance != null)
            {
                DeviceOrientationEventManager.Instance.DeviceOrientationChanged -= OnDeviceOrientationChanged;
            }

            if (!_rotatingRefresh && AndroidBackButtonManager.Instance != null)
            {
                AndroidBackButtonManager.Instance.AndroidBackButtonPressedStack -= OnAndroidBackButtonPressed;
            }
        }

        void OnAndroidBackButtonPressed()
        {
            // The back button pauses only when the pause button itself is enabled.
            if (this.puzzleGame.PauseButtonEnabled())
            {
                this.PauseGameplay();
            }
        }

        void OnDeviceOrientationChanged()
        {
            // The flag is set before presenting so the following dismiss and show keep the
            // back-button subscription and the boost selection.
            _rotatingRefresh = true;
            PuzzleViewController.Present(this);
        }

        void OnGameInitialized()
        {
            // A new game clears any blizzard left over from the previous attempt.
            if (_showingBlizzard)
            {
                StopBlizzard();
                _showingBlizzard = false;
            }

            BoostController.Instance.StageBoostPendingSelection(null);
        }

        void OnGameUpdated()
        {
            if (_puzzleView != null)
            {
                _puzzleView.Configure(this);
            }
            foreach (PuzzleRecipeView recipeView in _recipeViews)
            {
                if (recipeView != null)
                {
                    recipeView.Configure(this);
                }
            }

            // Example: when MovesUntilBossToss is 1 and no blizzard is showing, the blizzard
            // starts and SpecialIn plays. On the update where it reaches 0, the blizzard blasts
            // and stops if the toss has targets, or otherwise dissipates. In both cases
            // _showingBlizzard resets, so the next toss can start it again.
            if (GetLevelType() == LevelType.Boss)
            {
                if (puzzleGame.WinCondition.ReachedGoal())
                {
                    StopBlizzard();
                }
                else if (AppGameController.Instance.BoardIsBossToss())
                {
                    var movesToHappen = AppGameController.Instance.MovesUntilBossToss();

                    if (movesToHappen == 1 && _showingBlizzard == false)
                    {
                        StartBlizzard();
                        _showingBlizzard = true;
                        AppGameController.TriggerCharacterAnimation(CharacterAnimationType.SpecialIn);
                    }
                    else if (movesToHappen == 0 && _showingBlizzard)
                    {
                        if (AppGameController.Instance.HasBossTossTargets())
                        {
                            BlastBlizzard();
                            StopBlizzard();
                            AppGameController.TriggerCharacterAnimation(CharacterAnimationType.SpecialOut);
                        }
                        else
                        {
                            DissipateBlizzard();
                            AppGameController.TriggerCharacterAnimation(CharacterAnimationType.SpecialOutCancel);
                        }
                        _showingBlizzard = false;
                    }
                }
            }

            // An empty ingredient map, for example after a dismiss, is rebuilt from the current
            // recipe views.
            if (puzzleGame.recipeIngredientViews.Count == 0)
            {
                UpdateIngredientViews();
            }

            var gameplayStars = GetCurrentStars();
            // Example: if the stars go from 1 to 2, the sound plays once and _starCounter becomes
            // 2. Later updates still at 2 stay silent.
            if (gameplayStars > _starCounter)
            {
                _starCounter = GetCurrentStars();
                AudioController.Instance.PlaySFX(SFX_SCORE_STAR, 1.0f);
            }
        }

        #region IGameplayController

        public LevelType GetLevelType()
        {
            return this.puzzleGame.levelData.appLevel.goal.levelType;
        }

        public int GetCurrentScore()
        {
            return this.puzzleGame.ScoreCalculator.Score;
        }

        public int GetCurrentLevel()
        {
            return this.puzzleGame.levelData.LevelData.levelId;
        }

        public int GetCurrentMoves()
        {
            return this.puzzleGame.movesLeft;
        }

        public int GetCurrentStars()
        {
            return this.puzzleGame.Stars();
        }

        public int GetCurrentBossHitpoints()
        {
            // Returns -1 on non-boss levels.
            int result = -1;
            if (LevelType.Boss == this.puzzleGame.levelData.appLevel.goal.levelType)
            {
                result = this.puzzleGame.BossCondition.bossHitpoints;
            }
            return result;
        }

        public int GetMaxBossHitpoints()
        {
            int result = -1;
            if (LevelType.Boss == this.puzzleGame.levelData.appLevel.goal.levelType)
            {
                result = this.puzzleGame.levelData.appLevel.goal.boss.hitpoints;
            }
            return result;
        }
        public string GetCharacterRigName()
        {
            switch (GetLevelType())
            {
                case LevelType.Recipe:
                    return "PenguinRig";
                case LevelType.Glass:
                    return "CatRig";
                case LevelType.Drop:
                    return "WalrusRig";
                case LevelType.Boss:
                    return "YetiRig";
                default:
                    // Level types not listed use the same rig as recipe levels.
                    return "PenguinRig";
            }
        }

        public bool GetPauseButtonEnabled()
        {
            return this.puzzleGame.PauseButtonEnabled();
        }

        public bool IsReplayKitAvailable()
        {
            return ReplayKitUtils.IsReplayKitAvailable(puzzleGame.levelData.LevelData.levelId);
        }

        public bool IsRecording()
        {
            return ReplayKitUtils.IsCurrentlyRecording();
        }

        public void UpdateIngredientViews()
        {
            // Pairs recipe messages with _recipeViews by position. It stops at the first view that
            // is missing or not yet loaded, so later messages get no entry from this call.
            int i = 0;
            this.puzzleGame.recipeIngredientViews.Clear();
            foreach (var recipeAmountMessage in this.puzzleGame.levelData.appLevel.RecipeMessages())
            {
                if (i >= _recipeViews.Count)
                {
                    break;
                }

                var recipeView = _recipeViews[i];
                if (recipeView == null)
                {
                    break;
                }

                var ingredientView = recipeView.ingredientImage.transform as RectTransform;
                this.puzzleGame.recipeIngredientViews.Update(recipeAmountMessage, ingredientView);

                i++;
            }
        }

        public void SetupRecipeViews(GameObject recipeHolder)
        {
            // Returns without doing anything if the holder or any part of the level data chain is
            // missing.
            if ((recipeHolder == null) || (this.puzzleGame == null) || (this.puzzleGame.levelData == null) || (this.puzzleGame.levelData.appLevel == null))
            {
                return;
            }

            this.puzzleGame.recipeIngredientViews.Clear();

            foreach (var recipeAmountMessage in this.puzzleGame.levelData.appLevel.RecipeMessages())
            {
                InitializeRecipeView(recipeHolder, recipeAmountMessage);
            }
        }

        void InitializeRecipeView(GameObject recipeHolder, RecipeAmountMessage recipeAmountMessage)
        {
            // The slot is reserved before the asynchronous load, so each view lands at its
            // message's index even if loads finish out of order.
            int index = _recipeViews.Count;
            _recipeViews.Add(null);

            PrefabLoader.InstantiateOnObject(recipeHolder, "PuzzleRecipeView", delegate(GameObject loadedObject)
            {
                var view = loadedObject.GetComponent<PuzzleRecipeView>();
                view.recipeAmountMessage = recipeAmountMessage;
                view.Configure(this);

                _recipeViews[index] = view;

                var ingredientView = view.ingredientImage.transform as RectTransform;
                // Registers the ingredient position as soon as this view loads, without waiting
                // for the other recipe views.
                this.puzzleGame.recipeIngredientViews.Update(recipeAmountMessage, ingredientView);
            });
        }

        public int GoalAmountForKey(RecipeAmountMessage recipeAmountMessage)
        {
            // Returns 0 when there is no win condition. Boss conditions answer -1 from
            // QuantityForRecipeAmountMessage.
            if (this.puzzleGame.WinCondition == null)
            {
                return 0;
            }

            var amount = this.puzzleGame.WinCondition.QuantityForRecipeAmountMessage(recipeAmountMessage);

            return amount;
        }

        #endregion

        #region Gameplay user interaction

        public void PauseGameplay()
        {
            PauseViewController pauseViewControler = new PauseViewController();
            // Leaving asks for confirmation only once at least one move has been made.
            pauseViewControler.requireConfirmation = this.puzzleGame.movesMade > 0;
            pauseViewControler.levelDataMessage = puzzleGame.levelData;
            PauseViewController.Present(pauseViewControler);
        }

        #endregion

    }
}
