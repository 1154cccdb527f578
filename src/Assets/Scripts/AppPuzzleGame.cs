/*
 * Holds the rule state of one level: moves left and made, the level data, the active win condition
 * with typed views of it, the score calculator, an optional tutorial and the random seed.
 * SetupForLevel tears down the previous level's objects and rebuilds them in a fixed order. The
 * board is seeded before it is filled. Most input and UI queries defer to the tutorial when one
 * exists. Without a tutorial they return permissive defaults: moves, boosts and special tiles are
 * allowed, and the replay button is on.
 */
namespace Belsavel.Game {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    using Belsavel.Core;
    using Belsavel.Core.ChangeEvents;
    using Belsavel.Puzzle;
    using Belsavel.Levels;

    public class AppPuzzleGame : MonoBehaviour, IPuzzleGame {

        private IScoreCalculator _scoreCalculator;
        public int movesLeft;
        public int movesMade;
        [ReadOnly]
        public AppLevelDataMessage levelData;
        public IAppWinCondition WinCondition { get; set; }
        public Dictionary<RecipeAmountMessage, RectTransform> recipeIngredientViews = new Dictionary<RecipeAmountMessage, RectTransform>();
        /// <summary>
        /// Created lazily, so reading it never returns null. DestroyObjects sets it to null, and
        /// the next read builds a fresh ScoreCalculator.
        /// </summary>
        public IScoreCalculator ScoreCalculator {
            get {
                if (_scoreCalculator == null) {
                    _scoreCalculator = new ScoreCalculator();
                }
                return _scoreCalculator;
            }
            set {
                _scoreCalculator = value;
            }
        }

        [SerializeField]
        private WinConditionRecipe _recipeCondition;
        public WinConditionRecipe RecipeCondition {
            get {
                return _recipeCondition;
            }
            set {
                _recipeCondition = value;
            }
        }

        [SerializeField]
        private WinConditionGlass _glassCondition;
        public WinConditionGlass GlassCondition {
            get {
                return _glassCondition;
            }
            set {
                _glassCondition = value;
            }
        }

        [SerializeField]
        private WinConditionDrop _dropCondition;
        public WinConditionDrop DropCondition {
            get {
                return _dropCondition;
            }
            set {
                _dropCondition = value;
            }
        }

        [SerializeField]
        private WinConditionBoss _bossCondition;
        public WinConditionBoss BossCondition {
            get {
                return _bossCondition;
            }
            set {
                _bossCondition = value;
            }
        }

        private Tutorial _tutorial;

        /// <summary>
        /// Setting LevelSeed clears this flag, and MakeMove sets it again. So a level reloaded
        /// before any move keeps its seed, and the first move after that allows a new seed on the
        /// next load.
        /// </summary>
        private bool _eligibleForNewSeed = true;
        private int _levelSeed;
        public int LevelSeed {
            get {
                return _levelSeed;
            }
            set {
                _eligibleForNewSeed = false;
                _levelSeed = value;
            }
        }

        public bool impossibleGame;
        public bool GameWon { get; set; }

        void OnDisable() {
            DestroyObjects();
        }

        private void DestroyObjects() {
            if (_tutorial != null) {
                Destroy(_tutorial.gameObject);
                _tutorial = null;
            }
            if (ScoreCalculator != null) {
                ScoreCalculator.Reset();
                ScoreCalculator = null;
            }
            if (WinCondition != null) {
                WinCondition.Reset();
                WinCondition = null;
            }
        }

        /// <summary>
        /// DestroyObjects runs first so the old tutorial, score and win condition are reset. The
        /// cast to ScoreCalculator holds because the getter has just rebuilt that concrete type.
        /// Moves start from the level's resourceAmount.
        /// </summary>
        public void SetupForLevel(Belsavel.Levels.ILevelDataMessage levelData_, IPuzzleBoard board) {
            DestroyObjects();
            GameWon = false;
            var levelData = (AppLevelDataMessage) levelData_;
            var appBoard = (AppPuzzleBoard) board;
            this.levelData = levelData;
            ((ScoreCalculator)ScoreCalculator).SetupForLevel(levelData.appLevel);
            WinCondition = levelData.MakeWinCondition(board);
            movesLeft = levelData.appLevel.resourceAmount;
            movesMade = 0;
            impossibleGame = false;
            recipeIngredientViews.Clear();

            RecipeCondition = WinCondition as WinConditionRecipe;
            GlassCondition = WinCondition as WinConditionGlass;
            DropCondition = WinCondition as WinConditionDrop;
            BossCondition = WinCondition as WinConditionBoss;

            var appBoardInitializer = (AppBoardInitializer)appBoard.BoardInitializer;

            var inGameTutorial = levelData.inGameTutorial;
            // A tutorial object is built only when the level has at least one tutorial step. A
            // nonzero tutorial seed is then pinned, which also prevents the time-based seed below.
            if (inGameTutorial != null && inGameTutorial.steps.Count > 0) {
                var tutorialGO = new GameObject("Tutorial");
                tutorialGO.transform.SetParent(transform, false);
                _tutorial = tutorialGO.GetOrAddComponent<Tutorial>();
                _tutorial.Initialize(appBoard, levelData);
                if (_tutorial.tutorialMessage.seed != 0) {
                    LevelSeed = _tutorial.tutorialMessage.seed;
                }
            }

            // For example, a first load at realtimeSinceStartup 42.7 gives seed 42. A reload with
            // no moves made keeps 42. After a move, the next load takes a new seed from the clock.
            if (_eligibleForNewSeed) {
                // If there can be any randomization in the level, the seed should change every time the level is loaded
                LevelSeed = (int) Time.realtimeSinceStartup;
            }

            // The board must receive the seed before FillBoard so that random fills follow it.
            appBoard.SetupWithSeed(LevelSeed);
            appBoardInitializer.FillBoard(levelData_, board);
        }

        /// <summary>
        /// Moves are counted only while some remain, so movesLeft never goes below 0 here and
        /// movesMade stops growing at 0. The seed is released on every call.
        /// </summary>
        public void MakeMove() {
            _eligibleForNewSeed = true;
            if (movesLeft > 0) {
                movesLeft--;
                movesMade++;
            }
        }

        public bool CanCurrentlyMakeMoves() {
            if (_tutorial == null) {
                return true;
            }
            return ! _tutorial.BlockInput();
        }

        public bool CanStillMakeMoves() {
            return movesLeft > 0;
        }

        public bool ValidMove(TileSlot[] tileSlotsSwapped) {
            if (_tutorial == null) {
                return true;
            }
            return _tutorial.ValidMove(tileSlotsSwapped);
        }

        public bool CanCreateSpecialTileType(SpecialTileType specialTileType) {
            if (_tutorial == null) {
                return true;
            }

            // A special tile type is blocked only when the tutorial lists it as disabled.
            if (! _tutorial.tutorialMessage.disabledSpecialTileTypes.Contains(specialTileType)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Outside an active tutorial, the button turns off once the goal is reached or no moves
        /// remain. During a tutorial, the tutorial's own flag decides.
        /// </summary>
        public bool PauseButtonEnabled() {
            if (_tutorial == null || ! _tutorial.InTutorial) {
                if (WinCondition != null) {
                    if (WinCondition.ReachedGoal() || ! CanStillMakeMoves()) {
                        return false;
                    }
                }
                return true;
            }
            return ! _tutorial.tutorialMessage.disablePauseButton;
        }

        public bool ReplayButtonEnabled() {
            if (_tutorial == null) {
                return true;
            }
            return ! _tutorial.tutorialMessage.disableReplayButton;
        }

        public bool ValidBoostSelectedForTutorial(BonusType boostType) {
            if (_tutorial == null) {
                return true;
            }
            return _tutorial.ValidBoostSelected(boostType);
        }

        public bool ValidBoostSlotSelectedForTutorial(TileSlot slot) {
            if (_tutorial == null) {
                return true;
            }
            return _tutorial.ValidBoostSlotSelected(slot);
        }

        public bool InTutorial() {
            if (_tutorial == null) {
                return false;
            }
            return _tutorial.InTutorial;
        }

        public bool IsTutorialLevel() {
            return _tutorial != null;
        }

        public bool EndGameBonusDisabled() {
            if (_tutorial == null) {
                return false;
            }
            return _tutorial.tutorialMessage.disableEndGameBonus;
        }

        public LevelType GetLevelType() {
            return levelData.appLevel.goal.levelType;
        }

        public int Stars() {
            return ScoreCalculator.Stars;
        }

        /// <summary>
        /// False for a null message, a win condition with no recipe list, or a message that is not
        /// in the list. WinCondition itself must already be set.
        /// </summary>
        public bool IsRecipeType(RecipeAmountMessage message) {
            var recipeAmounts = WinCondition.RecipeAmounts;
            if (recipeAmounts == null) {
                return false;
            }
            if (message == null) {
                return false;
            }
            if (! recipeAmounts.Contains(message)) {
                return false;
            }
            return true;
        }

        public bool ShouldAddDropIngredientTile(DropIngredientTypeCountDictionary ingredientsOnScreen, int numPiecesDroppedSinceLastIngredient) {
            return DropCondition.ShouldAddDropIngredientTile(ingredientsOnScreen, numPiecesDroppedSinceLastIngredient);
        }

        public AppTileMessage NextFallingDropIngredientAppTileMessage(DropIngredientTypeCountDictionary ingredientsOnScreen, DropIngredientType lastCollectedDropIngredientType) {
            return DropCondition.NextFallingDropIngredientDescriptor(ingredientsOnScreen, lastCollectedDropIngredientType);
        }

        public bool IsBossMode() {
            return GetLevelType() == LevelType.Boss;
        }

        /// <summary>
        /// Returns null instead of an empty list when the level is not a boss level or the boss
        /// does not throw under the current board limits. Otherwise the number of obstacles comes
        /// from the boss's remaining hit points, and the limits are read from the AppGameController
        /// singleton.
        /// </summary>
        public List<IBossTossDescriptor> BossObstacleTypesToAdd(System.Random random) {
            if (! IsBossMode()) {
                return null;
            }
            var additionsToBoardLimits = Singleton<AppGameController>.Instance.AdditionToBoardLimits();
            if (! levelData.appLevel.goal.boss.DoesBossThrowObstacles(additionsToBoardLimits)) {
                return null;
            }
            var goalMessage = levelData.appLevel.goal.boss;
            var retval = goalMessage.BossObstacleTypesToAdd(goalMessage.NumberOfObstaclesToAdd(BossCondition.bossHitpoints), random, additionsToBoardLimits);
            return retval;
        }
    }
}
