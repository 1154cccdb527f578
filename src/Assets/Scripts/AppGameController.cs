/*
 * Runs one puzzle level from the scene's side. It drives an Animator state machine (Playing,
 * Paused, Upsell, Lost) and connects the board controller, the AppPuzzleGame rule object, energy,
 * audio and popups. Board code and the AppGameStateBehaviour instances call in here to ask whether
 * input is allowed, to report matches, removals and moves, and to end the level. Each such call
 * updates the game state and then fires the static events so that views refresh. Flying recipe
 * animations are kept in a list that is advanced every frame.
 */
namespace Belsavel.Game {
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using Belsavel.Core;
    using Belsavel.Core.ChangeEvents;
    using Belsavel.Game.ChangeEvents;
    using Belsavel.Puzzle;
    using Belsavel.Energy;
    using Belsavel.UI;
    using Belsavel.Audio;

    public class AppGameController : Singleton<AppGameController>, IPuzzleGameController {

        /// <summary>
        /// These are the base values returned by PriorityForFirework: 100 for a slot holding
        /// firework-targetable properties, 200 for a slot that advances the win condition, and 300
        /// otherwise. The two small values after them are added on top.
        /// </summary>
        private static int _PRIORITY_OBSTACLE = 100;
        private static int _PRIORITY_WIN_CONDITION = 200;
        private static int _PRIORITY_NORMAL = 300;
        private static int _PRIORITY_DEPRIORITIZE = 1;
        private static int _PRIORITY_SPECIAL = 2;

        private Animator _animator;
        private AppBoardController _boardController;
        private AppBackgroundController _backgroundController;
        private int _currentLevelId;
        /// <summary>
        /// Records which flavor-text popup prefabs have already been shown. SetupForLevel clears
        /// it, so "show once" means once per level load.
        /// </summary>
        private Dictionary<string, bool> _endGameTextShown = new Dictionary<string, bool>();
        private PuzzleLevelProgressDictionary _levelProgress;
        private IEnergyManager _energyManager;
        /// <summary>
        /// Holds the in-flight ingredient and fish animations created by AddFlyingRecipeAmount.
        /// Update calls Animating() on it every frame, and OnDisable clears it.
        /// </summary>
        private BoardAnimationList _flyingRecipeObjects = new BoardAnimationList();

        private Camera _mainCamera;
        private GameObject _boardRootObject;
        /// <summary>
        /// Set by CompleteGoal and reset at the end of SetupForLevel. While it is true,
        /// EndGameBonusDisabled reports true whatever the tutorial says.
        /// </summary>
        private bool _bypassEndGameBonusForTesting = false;

        [HideInInspector]
        [SerializeField]
        private AppPuzzleGame _game;
        public AppPuzzleGame PuzzleGame {
            get {
                return _game;
            }
        }

        /// <summary>
        /// Looks up each dependency by tag or by a component on this object. Each tagged object
        /// must exist when Awake runs, otherwise the GetComponent chain fails before any level is
        /// set up.
        /// </summary>
        void Awake() {
            _mainCamera = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<Camera> ();
            _boardController = GameObject.FindGameObjectWithTag("BoardController").GetComponent<AppBoardController>();
            _backgroundController = GameObject.FindGameObjectWithTag("BoardBackground").GetComponent<AppBackgroundController>();
            _game = GetComponent<AppPuzzleGame>();
            _boardRootObject = GameObject.FindGameObjectWithTag("Board");
            _levelProgress = Singleton<PuzzleLevelProgressDictionary>.Instance;
            _animator = GetComponent<Animator>();
            _energyManager = GameObject.FindWithTag("EnergyManager").GetComponent<IEnergyManager>();
        }

        /// <summary>
        /// Hands this controller to every state behaviour on the Animator so the states can call
        /// back into it. This is repeated on each enable.
        /// </summary>
        void OnEnable() {
            var behaviours = _animator.GetBehaviours<AppGameStateBehaviour>();
            foreach (var behaviour in behaviours) {
                behaviour.gameController = this;
            }
        }

        void OnDisable() {
            _flyingRecipeObjects.Clear();
        }

        void Update() {
            _flyingRecipeObjects.Animating();
        }

        /// <summary>
        /// Must be started as a coroutine. It waits 1.5 s and then starts ShowGameStartSliderView,
        /// which waits another 0.25 s, so the slider appears about 1.75 s after this starts.
        /// Tutorial levels get no slider.
        /// </summary>
        public IEnumerator LoadingCompleted() {
            yield return new WaitForSeconds(1.5f);
            StartCoroutine(ShowGameStartSliderView());
        }

        public IEnumerator ShowGameStartSliderView() {
            yield return new WaitForSeconds(0.25f);
            if (! _game.IsTutorialLevel()) {
                var controller = new GameStartSliderViewController();
                controller.levelType = _game.GetLevelType();
                controller.numMoves = _game.movesLeft;
                GameStartSliderViewController.Present(controller);
            }
        }

        /// <summary>
        /// The board is set up first because _game.SetupForLevel fills _boardController.Board.
        /// Energy is charged through UpdateUserAtGameStart. A new level id presents a fresh
        /// PuzzleViewController. Loading the same id again, as on a replay, only fires the
        /// initialized and updated events so the existing view refreshes. SetActive(false) resets
        /// the stored id to 0, which forces a new view next time.
        /// </summary>
        public void SetupForLevel(Belsavel.Levels.ILevelDataMessage levelData) {
            _boardController.SetupForLevel(levelData);
            _endGameTextShown.Clear();
            _game.SetupForLevel(levelData, _boardController.Board);
            UpdateUserAtGameStart();
            if (_currentLevelId != levelData.LevelData.levelId) {
                _currentLevelId = levelData.LevelData.levelId;

                PuzzleViewController controller = new PuzzleViewController();
                controller.puzzleGame = _game;
                PuzzleViewController.Present(controller);
            } else {
                TrigglePuzzleGameInitialized();
                TriggerPuzzleGameUpdated();
            }

            PlayThemedMusic();
			// Returns the state machine to Playing only if it is sitting in Paused. It does not
			// force any other state.
			SetPaused(false);
            _bypassEndGameBonusForTesting = false;
        }

        public void SetupBackgroundForRegion(int regionId) {
            if (_backgroundController == null) {
                return;
            }
            _backgroundController.SetupForRegion(regionId);
            _backgroundController.FitBackground();
        }

        public delegate void GameControllerPuzzleGameUpdated();
        /// <summary>
        /// Each static event starts with an empty handler, so raising it with no subscribers does
        /// not throw.
        /// </summary>
        public static event GameControllerPuzzleGameUpdated OnGameControllerPuzzleGameUpdated = () => {};
        public static void TriggerPuzzleGameUpdated() {
            OnGameControllerPuzzleGameUpdated();
        }

        public static event Action OnGameControllerInitialized = () => {};
        public static void TrigglePuzzleGameInitialized() {
            OnGameControllerInitialized();
        }

        public delegate void CharacterAnimationTriggered (CharacterAnimationType animationType);
        public static event CharacterAnimationTriggered OnCharacterAnimationTriggered = (animationType) => {};
        public static void TriggerCharacterAnimation (CharacterAnimationType animationType) {
            OnCharacterAnimationTriggered(animationType);
        }

        public bool IsBossMode() {
            return _game.IsBossMode();
        }

        public bool IsInTransition() {
            return _animator.IsInTransition(0);
        }

        public bool IsPlaying() {
            return StateMachineUtils.IsCurrentState(_animator, AppGameStatePlaying.stateName);
        }

        /// <summary>
        /// Only two transitions happen here: Playing to Paused, and Paused to Playing. A request
        /// made in any other state, or one that matches the current state, does nothing.
        /// </summary>
        public void SetPaused(bool paused) {
            if (paused && IsPlaying()) {
                StateMachineUtils.TransitionToState(_animator, AppGameStatePaused.stateName);
            }
            else if (!paused && StateMachineUtils.IsCurrentState(_animator, AppGameStatePaused.stateName)) {
                StateMachineUtils.TransitionToState(_animator, AppGameStatePlaying.stateName);
            }
        }

        public void JumpToEntryState() {
            // A zero-length CrossFade switches the animator to the Paused state at once, with no
            // blend. Paused is treated as the entry state.
            _animator.CrossFade(AppGameStatePaused.stateName, 0);
        }

        /// <summary>
        /// Resumes only from the Upsell state. Calls made from any other state are ignored.
        /// </summary>
        public void ContinuePlaying() {
            if (StateMachineUtils.IsCurrentState(_animator, AppGameStateUpsell.stateName)) {
                StateMachineUtils.TransitionToState(_animator, AppGameStatePlaying.stateName);
            }
        }

        public void LoseLevel() {
            StateMachineUtils.TransitionToState(_animator, AppGameStateLost.stateName);
        }

        public bool InTutorial() {
            return _game.InTutorial();
        }

        public bool EndGameBonusDisabled() {
            if (_bypassEndGameBonusForTesting) {
                return true;
            }
            return _game.EndGameBonusDisabled();
        }

        public int MovesLeft() {
            return _game.movesLeft;
        }

        /// <summary>
        /// Input is refused while the state is not Playing, while a boost is waiting for a slot
        /// tap, while the tutorial blocks input, or when exactly zero moves remain. The checks are
        /// made in that order.
        /// </summary>
        public bool CanCurrentlyMakeMoves() {
            if (!IsPlaying()) {
                return false;
            }
            if (IsBoostSlotSelectionPending()) {
                return false;
            }
            if(!_game.CanCurrentlyMakeMoves()) {
                return false;
            }
            if(_game.movesLeft == 0) {
                return false;
            }
            return true;
        }

        public bool ValidMove(TileSlot[] tileSlotsSwapped) {
            if (!_game.ValidMove(tileSlotsSwapped)) {
                return false;
            }
            return true;
        }

        public bool CanCreateSpecialTile(SpecialTileType specialTileType) {
            if (!_game.CanCreateSpecialTileType(specialTileType)) {
                return false;
            }
            return true;
        }

        public bool CanStillMakeMoves() {

            return _game.CanStillMakeMoves();
        }

        public bool ValidBoostSlotSelectedForTutorial(TileSlot slot) {
            return _game.ValidBoostSlotSelectedForTutorial(slot);
        }

        /// <summary>
        /// Returns false instead of throwing when no game or win condition exists yet, for example
        /// before the first SetupForLevel.
        /// </summary>
        public bool ReachedGoal() {
            if (_game == null || _game.WinCondition == null) {
                return false;
            }
            var result = _game.WinCondition.ReachedGoal();
            return result;
        }

        /// <summary>
        /// Guarded by GameWon, so repeated calls in one level take effect only once. The move
        /// counts at the win are copied into the board's level state. Idle is triggered before Win,
        /// and GameWon is set last.
        /// </summary>
        public void WinGame() {
            if (!_game.GameWon) {
                _boardController.levelState.movesMadeAtWin = _game.movesMade;
                _boardController.levelState.movesLeftAtWin = _game.movesLeft;
                TriggerCharacterAnimation(CharacterAnimationType.Idle);
                TriggerCharacterAnimation(CharacterAnimationType.Win);
                ShowFlavorTextPopup("EndGameTextYouWin", showOnce: true);
                TriggerPuzzleGameUpdated();
                _game.GameWon = true;
            }
        }

        public void UpdateWinConditionWithMatchAtSlot(TileSlot slot, MatchedTiles match) {
            _game.WinCondition.UpdateProgressWithMatchAtSlot(slot, this, _boardController, match);
        }

        /// <summary>
        /// Besides updating progress, broadcasts a DestroyTilesEvent for each removed tile. It
        /// carries the level id as a string, the tile color as an int, and a count of 1.
        /// </summary>
        public void UpdateWinConditionWithTileRemoval(Tile removedTile, MatchedTiles match) {
            _game.WinCondition.UpdateProgressWithTileRemoval(removedTile, this, _boardController, match);
            Belsavel.Events.EventManager.BroadcastEvent(new Belsavel.Events.DestroyTilesEvent(_currentLevelId.ToString(), (int)removedTile.TileColor, 1));
        }

        /// <summary>
        /// Returns false and does nothing for a null message or one outside the win condition's
        /// recipe amounts. With no UI target registered for the ingredient, progress is applied
        /// right away with no animation. Otherwise glass levels get a fish animation that uses
        /// width and height, and other levels get a recipe animation. The animation is parented
        /// under this object and advanced by Update. The Happy animation plays only while the goal
        /// is not yet reached.
        /// </summary>
        public bool AddFlyingRecipeAmount(IAppWinCondition winCondition, RecipeAmountMessage recipeAmountMessage, Vector3 startPosition, float delay, int width = 1, int height = 1) {
            if (recipeAmountMessage == null) {
                return false;
            }
            if (!winCondition.RecipeAmounts.Contains(recipeAmountMessage)) {
                return false;
            }

            var ingredientDetails = _game.recipeIngredientViews.GetValueOrDefault(recipeAmountMessage);
            if (ingredientDetails == null) {
                winCondition.UpdateForRecipeAmountMessage(recipeAmountMessage);
                TriggerPuzzleGameUpdated();
                return true;
            }

            IBoardAnimation boardAnimation;
            if (winCondition is WinConditionGlass) {
                boardAnimation = BoardAnimationFish.MakeObject(recipeAmountMessage, startPosition, ingredientDetails, winCondition, delay, width, height);
            } else {
                boardAnimation = BoardAnimationRecipe.MakeObject(recipeAmountMessage, startPosition, ingredientDetails, winCondition, delay);
            }
            (boardAnimation as MonoBehaviour).transform.SetParent(transform, false);
            _flyingRecipeObjects.Add(boardAnimation);

            if (!ReachedGoal()) {
                TriggerCharacterAnimation(CharacterAnimationType.Happy);
            }

            return true;
        }

        public void UpdateMovesMade() {
            // The boss counter counts every reported move, even when MakeMove leaves movesLeft
            // unchanged because it is already 0.
            _boardController.levelState.numMovesSinceLastBossObstacleAddition++;
            _game.MakeMove();
            TriggerPuzzleGameUpdated();
            // The low-resources sound plays whenever the count lands on exactly 5 after a move.
            // The popup is shown only if the goal is still open, and by default at most once per
            // level.
            if (_game.movesLeft == 5) {
                Singleton<AudioController>.Instance.PlaySFX("sfx_resources_low.wav", 1.0f);
                if (!ReachedGoal()) {
                    ShowFlavorTextPopup("EndGameTextFiveMoves");
                }
            }
        }

        public bool IsRecipeType(RecipeAmountMessage message) {
            return _game.IsRecipeType(message);
        }

        public bool CanRecipeBeFilledWithMatch(MatchedTiles match) {
            return _game.WinCondition.CanProgressBeCompleteWithMatch(match);
        }

        /// <summary>
        /// Queues a start-level change event with the level id, then subtracts the level's energy
        /// cost by passing its negative to AddToEnergy.
        /// </summary>
        public void UpdateUserAtGameStart() {
            var startLevelChangeEvent = new StartLevelChangeEventMessage();
            startLevelChangeEvent.levelNumber = _game.levelData.LevelData.levelId;
            Singleton<ChangeEventController>.Instance.AddChangeEvent(startLevelChangeEvent);

            _energyManager.AddToEnergy(-_game.levelData.levelData.energyCost, false);
        }

        /// <summary>
        /// Hands the game, progress dictionary, energy manager and board level state to
        /// FinishLevel, which performs the end-of-level bookkeeping for a win or a loss.
        /// </summary>
        public void UpdateUserAfterGame(bool won) {
            if (_game.ScoreCalculator == null) {
                return;
            }
            var finish = new FinishLevel();
            finish.game = _game;
            finish.levelProgressDictionary = _levelProgress;
            finish.energyManager = _energyManager;
            finish.levelState = _boardController.levelState;
            finish.DoFinishLevelActions(won);
        }

        /// <summary>
        /// Forces the win condition to complete and refreshes views. The board's own animator is
        /// moved to the end-game bonus state only if the board is idle at this moment. Otherwise
        /// this method makes no transition.
        /// </summary>
        public void CompleteGoal(bool bypassEndGameBonus) {
            _bypassEndGameBonusForTesting = bypassEndGameBonus;
            _game.WinCondition.CompleteGoal();
            TriggerPuzzleGameUpdated();
            if (_boardController.IsIdle()) {
                StateMachineUtils.TransitionToState(_boardController.GetComponent<Animator>(), AppBoardStateEndGameBonus.stateName);
            }
        }

        /// <summary>
        /// Puts movesLeft below zero; CanStillMakeMoves then reports false.
        /// </summary>
        public void Lose() {
            _game.movesLeft = -1;
        }

        public void UseAllMoves() {
            _game.movesLeft = 0;
        }

        public bool GameIsImpossible() {
            return _game.impossibleGame;
        }

        public void SetGameIsImpossible(bool impossible) {
            _game.impossibleGame = impossible;
        }

        /// <summary>
        /// Outside Drop levels this is always false. For Drop levels, the ingredient counts
        /// currently on screen and the count of pieces dropped since the last ingredient are passed
        /// on to the game's drop rule.
        /// </summary>
        public bool ShouldAddDropIngredientTile(int numPiecesDroppedSinceLastIngredient) {
            if (_game.levelData.appLevel.goal.levelType != LevelType.Drop) {
                return false;
            }
            var ingredientsOnScreen = _boardController.DropIngredientCountsOnScreen();
            return _game.ShouldAddDropIngredientTile(ingredientsOnScreen, numPiecesDroppedSinceLastIngredient);
        }

        public AppTileMessage NextFallingDropIngredientAppTileMessage(DropIngredientType lastCollectedDropIngredientType) {
            var ingredientsOnScreen = _boardController.DropIngredientCountsOnScreen();
            return _game.NextFallingDropIngredientAppTileMessage(ingredientsOnScreen, lastCollectedDropIngredientType);
        }

        public List<IBossTossDescriptor> BossObstacleTypesToAdd(System.Random random) {
            return _game.BossObstacleTypesToAdd(random);
        }

        /// <summary>
        /// Gives the configured gap minus the moves made since the last toss. For example, a gap of
        /// 3 with 1 move made gives 2. A nonzero result becomes -1 when the boss would not throw
        /// under the current AdditionToBoardLimits. A result of 0 is returned as is.
        /// </summary>
        public int MovesUntilBossToss() {
            var movesUntil = _game.levelData.appLevel.goal.boss.movesBetweenAddingObstacles - _boardController.levelState.numMovesSinceLastBossObstacleAddition;
            if (movesUntil != 0 && ! _game.levelData.appLevel.goal.boss.DoesBossThrowObstacles(AdditionToBoardLimits())) {
                return -1;
            }
            return movesUntil;
        }

        public bool HasBossTossTargets() {
            return _boardController.levelState.bossTargets.Count > 0;
        }

        public bool BoardAnimating() {
            return _flyingRecipeObjects.Animating();
        }

        public void ShowLevelCompletion() {
            var levelCompletion = new LevelCompletion(_game);
            levelCompletion.DoLevelCompletion();
        }

        public void AddToRecipe(RecipeAmountMessage recipeAmountMessage, int amount) {
            var winCondition = _game.WinCondition;
            winCondition.AddToRecipe(recipeAmountMessage, 1); // Always adply a value of 1... kind of a hack for now.
            TriggerPuzzleGameUpdated();
        }

        /// <summary>
        /// Refills energy by the refill item's bonus amount and records the current attempt as a
        /// loss. It then resets the state machine to its entry state and asks the application
        /// controller to load the same level again.
        /// </summary>
        public void AddLivesAndReplayLevel() {
            var amount = Singleton<AppItemList>.Instance.LoadById(Singleton<AppConstants>.Instance.EnergyRefillItemId).bonusAmount;
            Singleton<EnergyManager>.Instance.AddToEnergy((int)amount, false);
            UpdateUserAfterGame(false);
            JumpToEntryState();
            Singleton<ApplicationController>.Instance.TransitionToGame(_game.levelData.LevelData.levelId, -1);
        }

        /// <summary>
        /// Accepts negative amounts too. Views are notified after the change.
        /// </summary>
        public void AddMovesToGame(int changeAmount) {
            _game.movesLeft += changeAmount;
            TriggerPuzzleGameUpdated();
        }

        public bool IsBoostSlotSelectionPending() {
            return BoostController.Instance.WaitingForTouchSelection((AppPuzzleBoard)_boardController.Board);
        }

        public void AddMatchedTilesToBoardLevelState(MatchedTiles matches) {
            _boardController.levelState.matchedTiles.Add(matches);
        }

        /// <summary>
        /// Starts from 300. A slot with firework properties gets 100. Otherwise, on Recipe and Boss
        /// levels, a tile whose recipe message is a goal ingredient gets 200. On Drop levels, 200
        /// is given if an unchained slot higher up in the same column (lower Y) holds a drop
        /// ingredient. Afterwards, a deprioritized slot adds 1 and a special tile adds 2. For
        /// example, a firework-property slot that is deprioritized and special gives 100 + 1 + 2 =
        /// 103.
        /// </summary>
        public int PriorityForFirework(TileSlot slot) {
            var priority = _PRIORITY_NORMAL;
            if (slot.FireworkPropertyCount() > 0) {
                priority = _PRIORITY_OBSTACLE;
            }
            else {
                switch (_game.levelData.appLevel.goal.levelType) {
                    case LevelType.Recipe:
                    case LevelType.Boss:
                        if (_boardController.IsRecipeType(slot.TileObject.RecipeAmountMessage())) {
                            priority = _PRIORITY_WIN_CONDITION;
                        }
                        break;
                    case LevelType.Drop:
                        var slotEnumerator = _boardController.Board.SlotWithTileEnumerator<TileSlot>();
                        while (slotEnumerator.MoveNext()) {
                            var pieceSlot = slotEnumerator.Current;
                            // Chained slots are skipped, so an ingredient held by a chain does not
                            // raise the priority.
                            if (pieceSlot.properties.ContainsKey(TileSlotPropertyType.Chain)) {
                                continue;
                            }
                            if (pieceSlot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.DropIngredient && pieceSlot.X == slot.X && pieceSlot.Y < slot.Y) {
                                priority = _PRIORITY_WIN_CONDITION;
                                break;
                            }
                        }
                        break;
                }
            }

            if (slot.DeprioritizeFirework) {
                priority += _PRIORITY_DEPRIORITIZE;
            }

            if (slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Special) {
                priority += _PRIORITY_SPECIAL;
            }

            return priority;
        }

        public bool BoardIsIdle() {
            return _boardController.IsIdle();
        }

        public bool BoardIsBossToss() {
            return _boardController.IsBossToss();
        }

        public void SetBoardEnabled(bool enabled) {
            _boardController.SetTilesEnabled(enabled);
        }

        /// <summary>
        /// Shows or hides the controller, background, board, board root, slot factory and tiles
        /// together. The camera is null-checked because it may be absent. Hiding resets
        /// _currentLevelId to 0, so the next SetupForLevel presents a new puzzle view.
        /// </summary>
        public void SetActive(bool value) {
            gameObject.SetActive(value);
            _backgroundController.gameObject.SetActive(value);
            _boardController.gameObject.SetActive(value);
            _boardRootObject.SetActive(value);
            _boardController.Board.SlotFactory.SetActive(value);
            _boardController.SetTilesEnabled(value);
            if (_mainCamera != null) {
                _mainCamera.enabled = value;
            }
            if (! value) {
                _currentLevelId = 0;
            }
            _animator.enabled = value;
        }

        /// <summary>
        /// The prefab is marked as shown before it is created, even when showOnce is false. Each
        /// popup gets a behaviour that makes the Android back button do nothing, and is then shown.
        /// </summary>
        public void ShowFlavorTextPopup(string prefabName, bool showOnce=true) {
            if (showOnce && HasShownFlavorTextPopup(prefabName)) {
                return;
            }
            _endGameTextShown[prefabName] = true;
            ViewManagerRegistry.MainViewManager.Create<Popup>(prefabName, (popup) => {
                popup.GetOrAddComponent<AndroidBackNoOpBehavior>();
                popup.Show();
            });
        }

        public bool HasShownFlavorTextPopup(string prefabName) {
            return _endGameTextShown.ContainsKey(prefabName);
        }

        /// <summary>
        /// Picks background music from the level type. Any type not listed falls back to the recipe
        /// track.
        /// </summary>
        private void PlayThemedMusic() {
            switch (PuzzleGame.levelData.appLevel.goal.levelType) {
                case LevelType.Recipe:
                    Singleton<AudioController>.Instance.PlayBGMusic("bg_mode_recipe.wav");
                    break;
                case LevelType.Glass:
                    Singleton<AudioController>.Instance.PlayBGMusic("bg_mode_fishing.wav");
                    break;
                case LevelType.Drop:
                    Singleton<AudioController>.Instance.PlayBGMusic("bg_mode_drop.wav");
                    break;
                case LevelType.Boss:
                    Singleton<AudioController>.Instance.PlayBGMusic("bg_mode_boss.wav");
                    break;
                default:
                    Singleton<AudioController>.Instance.PlayBGMusic("bg_mode_recipe.wav");
                    break;
            }
        }

        /// <summary>
        /// The result holds an entry only for limited types. When the level sets a positive
        /// splitter cap, the entry is the cap minus the potential splitters already on the board,
        /// floored at 0. For example, a cap of 5 with 7 on the board gives 0. With no cap, the
        /// dictionary is empty.
        /// </summary>
        public Dictionary<TilePrimaryPropertyType, int> AdditionToBoardLimits() {
            var retval = new Dictionary<TilePrimaryPropertyType, int>();
            var levelMessage = _game.levelData.appLevel;
            if (levelMessage.splitterAttributes.maxPotentialPieces > 0) {
                var potentialSplittersOnBoard = TilePrimaryPropertySplitter.GetPotentialSplittersOnBoard(_boardController.Board);
                retval[TilePrimaryPropertyType.Splitter] = System.Math.Max(0, levelMessage.splitterAttributes.maxPotentialPieces - potentialSplittersOnBoard);
            }
            return retval;
        }
    }
}
