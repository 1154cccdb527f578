/*
 * Sits between a puzzle board component and the AppGameController found by the "GameController"
 * tag. Awake wires the board's helper objects, and levelState holds this level's mutable state.
 * Most rule queries (move validity, recipes, win conditions, drop ingredients, tutorial) are
 * passed straight to the game controller. OnEnable gives every AppBoardStateBehaviour on the
 * Animator a reference back to this controller, and SetupForLevel replaces levelState and fires
 * the "Reset" state. It also scans the board for recipe tiles, drop ingredient counts and control
 * tiles, picks boss-toss targets one move ahead, queues thrown-obstacle animations when the toss
 * is due, and works out the slot spans that row and column blasters reach.
 */
using UnityEngine;
using System.Collections.Generic;

using Belsavel.Audio;
using Belsavel.Core;
using Belsavel.Levels;
using Belsavel.Puzzle;

namespace Belsavel.Game {
	public class AppBoardController : MonoBehaviour, IPuzzleBoardController {
		private const string _RESET_STATE = "Reset";
		/// <summary>
		/// Public and static, so it applies to every board set up after it changes. Awake adds it
		/// to the base corner (-4, -6); with the default (0, -0.3) the board origin is (-4, -6.3).
		/// </summary>
		public static Vector2 board_offset = new Vector2(0.0f, -0.3f);

		public bool freeMove;
		public bool autoPlay;

		public AppBoardLevelState levelState;
		private AppPuzzleBoard _board;
		private Animator _animator;
		private AppGameController _gameController;
		private AppBorderController _borderController;

		public IPuzzleBoard Board {
			get {
				return _board;
			}
		}
		public T BoardAsType<T>() where T : IPuzzleBoard {
			return (T)Board;
		}

		/// <summary>
		/// The board component must be fetched before Initialize because MatchFinder takes it. If
		/// no object carries the "GameController" tag, FindGameObjectWithTag returns null and the
		/// chained GetComponent throws.
		/// </summary>
		private void Awake() {
			_animator = GetComponent<Animator>();
			_gameController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<AppGameController> ();
			_borderController = GetComponent<AppBorderController>();
			_board = GetComponent<AppPuzzleBoard>();

			_board.Initialize(
				new AppBoardInitializer(),
				new ColorPicker(),
				new MatchFinder(_board),
				new AppMoveValidator(),
				new AppTileSlotFactory(),
				new AppTileFactory(),
				new Vector2(-4 + board_offset.x, -6 + board_offset.y)
			);

			levelState = new AppBoardLevelState();
		}

		/// <summary>
		/// This runs on every enable, after Awake on the first one, so the state behaviours always
		/// point at this controller before the Animator drives them.
		/// </summary>
		private void OnEnable() {
			AppBoardStateBehaviour[] behaviours = _animator.GetBehaviours<AppBoardStateBehaviour>();
			foreach (AppBoardStateBehaviour behaviour in behaviours) {
				behaviour.boardController = this;
			}
		}

		/// <summary>
		/// A fresh levelState drops the previous level's counters, boss targets and queued
		/// animations. The board is set up before the border because the border controller is
		/// handed the board.
		/// </summary>
		public void SetupForLevel(ILevelDataMessage levelData) {
			levelState = new AppBoardLevelState();
			_board.SetupForLevel(levelData);
			_borderController.SetupForLevel(levelData, _board);
			StateMachineUtils.TransitionToState(_animator, _RESET_STATE);
		}

		public bool CanCurrentlyMakeMoves() {
			if (!_gameController.CanCurrentlyMakeMoves()) {
				return false;
			}
			return true;
		}

		public bool CanStillMakeMoves() {
			if (!_gameController.CanStillMakeMoves()) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// The board's own geometry check runs first, so the game controller is consulted only for
		/// swaps the board already accepts.
		/// </summary>
		public bool ValidMove(TileSlot[] tileSlotsSwapped) {
			if (!_board.IsValidMove(tileSlotsSwapped)) {
				return false;
			}
			if (!_gameController.ValidMove(tileSlotsSwapped)) {
				return false;
			}
			return true;
		}

		public bool CanCreateSpecialTile(SpecialTileType specialTileType) {
			if (!_gameController.CanCreateSpecialTile(specialTileType)) {
				return false;
			}
			return true;
		}

		public void UpdateGameWithMatchAtSlot(TileSlot slot, MatchedTiles match) {
			_gameController.UpdateWinConditionWithMatchAtSlot(slot, match);
		}

		/// <summary>
		/// The lock delay follows the match's RemovalDelay, or 0 when the tile is removed without a
		/// match (match is null). A collected drop ingredient's type is stored so
		/// NextFallingDropIngredientDescriptor can base the next falling one on it.
		/// </summary>
		public void UpdateGameWithTileRemovalAtSlot(TileSlot slot, MatchedTiles match) {
			AppPuzzleBoard appBoard = (AppPuzzleBoard)Board;
			
			appBoard.UpdateLocksForRemovedTile(slot.TileObject, match != null ? match.RemovalDelay : 0.0f);

			if (slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.DropIngredient) {
				TilePrimaryPropertyDropIngredient dropIngredient = slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyDropIngredient>();
				levelState.lastCollectedDropIngredientType = dropIngredient.message.type;
			}

			_gameController.UpdateWinConditionWithTileRemoval(slot.TileObject, match);
		}

		public void UpdateGameWithMoveMade() {
			_gameController.UpdateMovesMade();
		}

		public int MovesLeft() {
			return _gameController.MovesLeft ();
		}

		public bool IsRecipeType(RecipeAmountMessage message) {
			return _gameController.IsRecipeType(message);
		}

		public bool CanRecipeBeFilledWithMatch(MatchedTiles match) {
			return _gameController.CanRecipeBeFilledWithMatch(match);
		}

		public void AddToRecipe(RecipeAmountMessage message, int amount) {
			_gameController.AddToRecipe(message, amount);
		}

		/// <summary>
		/// Groups the board's recipe tiles by colour. A colour with no recipe tiles has no key, and
		/// an empty board gives an empty dictionary. On a miss, TryGetValue leaves the list null,
		/// which triggers creating and storing a new list.
		/// </summary>
		public Dictionary<Tile.Color, List<Tile>> RecipeTilesOnScreen() {
			Dictionary<Tile.Color, List<Tile>> recipeTiles = new Dictionary<Tile.Color, List<Tile>>();
			SlotWithTileEnumerator<TileSlot> slotEnumerator = _board.SlotWithTileEnumerator<TileSlot>();
			while (slotEnumerator.MoveNext()) {
				var slot = slotEnumerator.Current;
				if (!IsRecipeType(slot.TileObject.RecipeAmountMessage()))
					continue;

				List<Tile> recipesWithColor;
				recipeTiles.TryGetValue(slot.TileObject.TileColor, out recipesWithColor);
				if (recipesWithColor == null) {
					recipesWithColor = new List<Tile>();
					recipeTiles.Add(slot.TileObject.TileColor, recipesWithColor);
				}
				recipesWithColor.Add(slot.TileObject);
			}
			return recipeTiles;
		}
		
		/// <summary>
		/// Each tile with a drop ingredient property adds one to the count for its type, so two
		/// tiles of one type and one of another give counts of 2 and 1.
		/// </summary>
		public DropIngredientTypeCountDictionary DropIngredientCountsOnScreen() {
			DropIngredientTypeCountDictionary dropIngredientCounts = new DropIngredientTypeCountDictionary();
			SlotWithTileEnumerator<TileSlot> slotEnumerator = _board.SlotWithTileEnumerator<TileSlot>();
			while (slotEnumerator.MoveNext()) {
				var slot = slotEnumerator.Current;
				if (!slot.TileObject.HasDropIngredientPropertyType())
					continue;

				int count;
				DropIngredientType dropIngredientType = slot.TileObject.DropIngredientType();
				dropIngredientCounts.TryGetValue(dropIngredientType, out count);
				dropIngredientCounts.Update(dropIngredientType, count + 1);
			}
			return dropIngredientCounts;
		}

		public bool ShouldAddDropIngredientTile() {
			return _gameController.ShouldAddDropIngredientTile(levelState.numPiecesDroppedSinceLastIngredient);
		}

		public AppTileMessage NextFallingDropIngredientDescriptor() {
			return _gameController.NextFallingDropIngredientAppTileMessage(levelState.lastCollectedDropIngredientType);
		}

		public bool ReachedGoal() {
			return _gameController.ReachedGoal();
		}
		
		public bool InTutorial() {
			return _gameController.InTutorial();
		}

		public bool EndGameBonusDisabled() {
			return _gameController.EndGameBonusDisabled();
		}

		public int PriorityForFirework(TileSlot slot) {
			return _gameController.PriorityForFirework(slot);
		}

		public bool IsImpossibleGame() {
			return _gameController.GameIsImpossible();
		}
		public void SetGameIsImpossible(bool impossible) {
			_gameController.SetGameIsImpossible(impossible);
		}

		/// <summary>
		/// MovesUntilBossToss drives three cases, and -1 (no toss) must be checked first because it
		/// also satisfies &lt;= 0. At 1, targets are chosen and highlighted a move early. At 0 or
		/// below, the queued obstacles are thrown and the counter is reset. Values above 1 do
		/// nothing.
		/// </summary>
		public void AttemptToPerformBossObstacleAddition() {
			int movesUntilToss = _gameController.MovesUntilBossToss();
			if (movesUntilToss == -1) {
				return;
			} else if (movesUntilToss == 1) {
				levelState.bossTargets.Clear();
				levelState.bossObstacleTypes = _gameController.BossObstacleTypesToAdd(_board.random);
				for (int i=0; i<levelState.bossObstacleTypes.Count; i++) {
					IBossTossDescriptor potentialDescriptor = levelState.bossObstacleTypes[i];
					// Each pick is given the targets already chosen and the entrances, so those
					// are passed to the board's targeting for the later descriptors.
					var potentialSlot = _board.SlotForBossTargeting(levelState.bossTargets, levelState.entrances, potentialDescriptor) as TileSlot;
					if (potentialSlot == null) {
						// A descriptor with no slot is dropped so bossObstacleTypes[i] stays
						// paired with bossTargets[i]. The i-- revisits the item that shifted into
						// index i.
						levelState.bossObstacleTypes.RemoveAt(i);
						i--;
						continue;
					}
					levelState.bossTargets.Add(potentialSlot);
				}
				foreach (ITileSlot targetSlot in levelState.bossTargets) {
					(targetSlot as TileSlot).SetTargetingHighlight(true);
				}
				TutorialAction.OnPreBossToss();
			} else if (movesUntilToss <= 0) {
				AddBossObstacles();
				levelState.numMovesSinceLastBossObstacleAddition = 0;
			}
		}

		/// <summary>
		/// Relies on bossTargets and bossObstacleTypes being aligned by index. Every target loses
		/// its highlight, even one that is then skipped. For a primary-property descriptor with an
		/// entry in the limits, the obstacle is skipped when its count exceeds what is left.
		/// Otherwise the count is subtracted: a limit of 5 with counts 3 and 3 adds the first,
		/// leaving 2, and skips the second. Only added obstacles advance the delay, giving 0, 0.2,
		/// 0.4 seconds.
		/// </summary>
		private void AddBossObstacles() {
			float delayTime = 0f;
			var limitDictionary = AppGameController.Instance.AdditionToBoardLimits();
			for (int i=0; i<levelState.bossTargets.Count; i++) {
				var obstacleTypeToAdd = levelState.bossObstacleTypes[i];
				var slot = (TileSlot)levelState.bossTargets[i];
				slot.SetTargetingHighlight(false);

				if (!obstacleTypeToAdd.IsValidSlot(this, slot))
					continue;

				// GetType() == typeof is an exact match, so subclasses of this descriptor are not
				// limited here.
				if (obstacleTypeToAdd.GetType() == typeof(BossTossDescriptorTilePrimaryProperty)) {
					var primaryPropertyType = (BossTossDescriptorTilePrimaryProperty)obstacleTypeToAdd;
					var propertyType = primaryPropertyType.PropertyType();

					if (limitDictionary.ContainsKey(propertyType)) {
						int count = primaryPropertyType.PotentialCount();
						if (count > limitDictionary[propertyType])
							continue;
						limitDictionary[propertyType] -= count;
					}
				}
				
				BoardAnimationThrownObstacle obstacleAnimation = BoardAnimationThrownObstacle.MakeObject(slot, obstacleTypeToAdd);
				obstacleAnimation.delayTime = delayTime;
				delayTime += 0.2f;
				levelState.boardAnimations.Add(obstacleAnimation);
			}
		}

		/// <summary>
		/// The first pass sets every firework pad to Ready and checks whether every control tile is
		/// on. Only then, including when the board has no control tiles, the enumerator is rewound
		/// and every control tile is reset.
		/// </summary>
		public void ResetControlTiles() {
			bool allControlsOn = true;
			SlotWithTileEnumerator<TileSlot> slotEnumerator = _board.SlotWithTileEnumerator<TileSlot>();
			while (slotEnumerator.MoveNext()) {
				var slot = slotEnumerator.Current;
				if (slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Control) {
					if (!slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyControl>().IsOn()) {
						allControlsOn = false;
					}
				}
				else if (slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.FireworkPad) {
					slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyFireworkPad>().SetState(FireworkPadState.Ready, null, 0f);
				}
			}
			if (allControlsOn) {
				slotEnumerator.Reset();
				while (slotEnumerator.MoveNext()) {
					var slot = slotEnumerator.Current;
					if (slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Control) {
						slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyControl>().ResetState();
					}
				}
			}
		}

		public void ClearSwappedSlots() {
			SetSwappedSlots(null, null);
		}

		public void SetSwappedSlots(TileSlot slot1, TileSlot slot2) {
			levelState.slot1Swapped = slot1;
			levelState.slot2Swapped = slot2;
		}

		public bool IsIdle() {
			return StateMachineUtils.IsCurrentState(_animator, AppBoardStateIdle.stateName);
		}

		public bool IsBossToss() {
			return StateMachineUtils.IsCurrentState(_animator, AppBoardStateBossToss.stateName);
		}

		/// <summary>
		/// The cached suggestion is kept until it is missing or has no slots left to swap.
		/// </summary>
		public void FindSuggestedMatch() {
			if (levelState.suggestedMatch == null || !levelState.suggestedMatch.HasSlotsToSwap()) {
				MatchFinder matchFinder = (MatchFinder)Board.MatchFinder;
				levelState.suggestedMatch = matchFinder.FindSuggestedTiles();
			}
		}

		/// <summary>
		/// Requires levelState.suggestedMatch to be set, for example by FindSuggestedMatch; a null
		/// suggestion throws here.
		/// </summary>
		public void AutoPlay() {
			SetSwappedSlots(levelState.suggestedMatch.slot1ToSwap, levelState.suggestedMatch.slot2ToSwap);
			StateMachineUtils.TransitionToState(_animator, AppBoardStateSwapping.autoPlayStateTrigger);
		}
		
		/// <summary>
		/// Disabling is skipped while the board's slots are not initialized; enabling always walks
		/// the board.
		/// </summary>
		public void SetTilesEnabled(bool enabled) {
			if (!enabled && !Board.SlotsInitialized) {
				return;
			}
			
			SlotWithTileEnumerator<TileSlot> slotEnumerator = Board.SlotWithTileEnumerator<TileSlot>();
			while (slotEnumerator.MoveNext()) {
				var slot = slotEnumerator.Current;
				slot.TileObject.tileBehaviour.enabled = enabled;
			}					
		}

		/// <summary>
		/// Walks the row in the order SlotsInRow returns it. A WallRight slot left of x clears the
		/// list before that slot is added; a WallRight slot at or right of x is added and ends the
		/// walk. With X ascending 0..7, walls on 2 and 5, and x = 4, the result is slots 2, 3, 4,
		/// 5.
		/// </summary>
		public List<ITileSlot> SlotsForRowBlaster(int x, int y) {
			var allSlotsInRow = Board.SlotsInRow(y)
				.ConvertAll(slot => (TileSlot) slot);

			var slots = new List<ITileSlot>();
			foreach (var slot in allSlotsInRow) {
				if (slot.X < x && slot.properties.ContainsKey(TileSlotPropertyType.WallRight)) {
					slots.Clear();
				}
				slots.Add(slot);
				if (slot.X >= x && slot.properties.ContainsKey(TileSlotPropertyType.WallRight)) {
					break;
				}
			}
			return slots;
		}
		/// <summary>
		/// Same walk for the column using WallTop, but the clearing test is Y &lt;= y and the
		/// stopping test is Y &gt; y, so a wall on the start slot itself clears rather than stops.
		/// </summary>
		public List<ITileSlot> SlotsForColumnBlaster(int x, int y) {
			var allSlotsInColumn = Board.SlotsInColumn(x)
				.ConvertAll(slot => (TileSlot)slot);

			var slots = new List<ITileSlot>();
			foreach (var slot in allSlotsInColumn) {
				if (slot.Y <= y && slot.properties.ContainsKey(TileSlotPropertyType.WallTop)) {
					slots.Clear();
				}
				slots.Add(slot);
				if (slot.Y > y && slot.properties.ContainsKey(TileSlotPropertyType.WallTop)) {
					break;
				}
			}
			return slots;
		}

		/// <summary>
		/// Returns four positions in the order leftmost, rightmost, topmost, bottommost. Each
		/// starts at startingSlot, so an empty list yields its position four times, and ties keep
		/// the earlier slot.
		/// </summary>
		private List<Vector3> GetMinMaxSlotPositions(TileSlot startingSlot, List<ITileSlot> affectedSlots) {
			var xMin = startingSlot.WorldPosition();
			var xMax = startingSlot.WorldPosition();
			var yMax = startingSlot.WorldPosition();
			var yMin = startingSlot.WorldPosition();
			foreach (TileSlot slot in affectedSlots) {
				if (slot.WorldPosition().x < xMin.x) {
					xMin = slot.WorldPosition();
				}
				if (slot.WorldPosition().x > xMax.x) {
					xMax = slot.WorldPosition();
				}
				if (slot.WorldPosition().y > yMax.y) {
					yMax = slot.WorldPosition();
				}
				if (slot.WorldPosition().y < yMin.y) {
					yMin = slot.WorldPosition();
				}
			}
			var pointList = new List<Vector3>();
			pointList.Add(xMin);
			pointList.Add(xMax);
			pointList.Add(yMax);
			pointList.Add(yMin);
			return pointList;
		}

		/// <summary>
		/// An unknown start slot returns without touching allSlots. The animation is always built
		/// but is queued only when addToBoardAnimations is set. AddRange does not remove
		/// duplicates, so overlapping blasters can list a slot twice.
		/// </summary>
		public void AddRowSlotAnimationsForBlaster(int x, int y, List<ITileSlot> allSlots, bool addToBoardAnimations, float delay) {
			var startSlot = _board.SlotAtPosition<TileSlot>(x, y);
			if (startSlot == null)
				return;
			var slots = SlotsForRowBlaster(startSlot.X, startSlot.Y);

			var boardAnimations = BoardAnimationBlaster.MakeBoardAnimations(
				startSlot,
				GetMinMaxSlotPositions(startSlot, slots),
				BoardAnimationBlaster.BlasterAnimationType.Row,
				delay);
			
			if (addToBoardAnimations) {
				levelState.boardAnimations.Add(boardAnimations);
			}
			allSlots.AddRange(slots);
		}
		public void AddColumnSlotAnimationsForBlaster(int x, int y, List<ITileSlot> allSlots, bool addToBoardAnimations, float delay) {
			var startSlot = _board.SlotAtPosition<TileSlot>(x, y);
			if (startSlot == null)
				return;
			var slots = SlotsForColumnBlaster(startSlot.X, startSlot.Y);
			
			var boardAnimations = BoardAnimationBlaster.MakeBoardAnimations(
				startSlot,
				GetMinMaxSlotPositions(startSlot, slots),
				BoardAnimationBlaster.BlasterAnimationType.Column,
				delay);

			if (addToBoardAnimations) {
				levelState.boardAnimations.Add(boardAnimations);
			}
			allSlots.AddRange(slots);
		}
		/// <summary>
		/// Clears queued animations and destroys tiles still marked for destruction. The null test
		/// uses Unity's overloaded equality, which is also true for an already destroyed object.
		/// The set is emptied so the same tiles are not handled twice.
		/// </summary>
		private void OnDisable() {
			levelState.boardAnimations.Clear();
			foreach (Tile tile in levelState.tilesMarkedForDestruction) {
				tile.PrimaryProperty.DestroyGameObject(false, false);
				if (tile.tileBehaviour.gameObject != null) {
					Destroy(tile.tileBehaviour.gameObject);
				}
			}
			levelState.tilesMarkedForDestruction.Clear();
		}

		/// <summary>
		/// Returns before touching the counter once the goal is reached. The thresholds are sorted
		/// ascending and each one met overwrites text, so the highest met wins: with keys 3, 5 and
		/// 8 and a count of 6, the text for 5 is shown. The counter resets whether or not any text
		/// matched, and the sound played is "sfx_" plus the text.
		/// </summary>
		public void ShowBigWordText() {
			if (_gameController.ReachedGoal())
				return;
			
			string text = null;
			var bigTextDictionary = AppConstants.Instance.BigText;
			var matchCounts = new List<int>();
			matchCounts.AddRange(bigTextDictionary.Keys);
			matchCounts.Sort();
			for (int i=0; i<matchCounts.Count; i++) {
				int bigTextCount = matchCounts[i];
				if (levelState.consecutiveBigWordMatches >= bigTextCount) {
					text = bigTextDictionary[bigTextCount];
				}
			}
			levelState.consecutiveBigWordMatches = 0;
			if (!string.IsNullOrEmpty(text)) {
				string wavName = "sfx_" + text;
				AudioController.Instance.PlaySFX(wavName, 1f, 0f);
				AppGameController.Instance.ShowFlavorTextPopup(text, false);
			}
		}
	}
}
