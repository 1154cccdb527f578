/*
 * Tracks a goal of collecting drop-ingredient tiles, keeping per-recipe counts of how many are
 * still needed. The counts are held in two working copies of the level's original amounts.
 * `_pendingRecipeAmounts` drops by one as soon as a removed tile's flying item is accepted by the
 * game controller. It drives the progress percentage, the character animation thresholds and the
 * choice of which ingredient to spawn next. `_currentRecipeAmounts` drops through the public
 * `UpdateForRecipeAmountMessage` and drives the remaining counts, the goal text and win detection,
 * which fires `WinGame` once it is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Unity;
using Belsavel.Puzzle;
using System.Linq;

namespace Belsavel.Game
{
	[Serializable]
	public class WinConditionDrop : IAppWinCondition
	{
		/// <summary>
		/// Cap on drop ingredients already on screen; at or above it, `ShouldAddDropIngredientTile`
		/// refuses to spawn more.
		/// </summary>
		public int 			minAmount;

		/// <summary>
		/// Last percentage passed to the animation check, so a threshold animation plays only when
		/// it is newly crossed.
		/// </summary>
		int                                        _currentProgress;
		/// <summary>
		/// Sum of all original recipe counts, used as the denominator in `TotalProgress`.
		/// </summary>
		int                                        _totalRecipeAmount;
		/// <summary>
		/// Lowered as soon as a collected tile starts flying, so spawning and progress react before
		/// the item lands.
		/// </summary>
		Dictionary<RecipeAmountMessage, int>       _pendingRecipeAmounts;
		readonly Dictionary<RecipeAmountMessage,
		int> _originalRecipeAmounts;
		int                                        _originalWinConditionAmount;
		/// <summary>
		/// Lowered only through the public `UpdateForRecipeAmountMessage`; `ReachedGoal` and
		/// `WinConditionRemaining` read this copy.
		/// </summary>
		Dictionary<RecipeAmountMessage, int>       _currentRecipeAmounts;
		BoardAnimationList                         _animations = new BoardAnimationList();
		/// <summary>
		/// Percent thresholds; index i pairs with animation `Progress0 + i`.
		/// </summary>
		int[]                           _progressThresholds = new[] { 0, 25, 50, 75, 100 };

		public WinConditionDrop(AppLevelDataMessage levelData)
		{
			// Kept unchanged as the full amounts for `GoalProgress` and
			// `OriginalWinConditionAmount`; the two working copies below are new dictionaries, so
			// decrementing one leaves the others intact.
			_originalRecipeAmounts = levelData.appLevel.RecipeAmounts();
			_currentRecipeAmounts = new Dictionary<RecipeAmountMessage, int>(_originalRecipeAmounts);
			_pendingRecipeAmounts = new Dictionary<RecipeAmountMessage, int>(_currentRecipeAmounts);

			foreach (var value in _currentRecipeAmounts.Values) {
				_totalRecipeAmount += value;
			}
			minAmount = levelData.appLevel.goal.drop.minAmount;
		}

		public ICollection<RecipeAmountMessage> RecipeAmounts
		{
			get {
				return _currentRecipeAmounts.Keys;
			}
		}
		public int QuantityForRecipeAmountMessage(RecipeAmountMessage recipeAmountMessage)
		{
			var result = 0;
			// `TryGetValue` leaves 0 for a missing key, so a finished recipe reports 0.
			_currentRecipeAmounts.TryGetValue(recipeAmountMessage, out result);
			return result;
		}
		public void UpdateForRecipeAmountMessage(RecipeAmountMessage recipeAmountMessage)
		{
			UpdateForRecipeAmountMessage(recipeAmountMessage, _currentRecipeAmounts);
		}
		public void UpdateProgressWithMatchAtSlot(TileSlot removedTileSlot, AppGameController gameController, AppBoardController boardController, MatchedTiles match)
		{
		}

		public void UpdateProgressWithTileRemoval(Tile tile, AppGameController gameController, AppBoardController boardController, MatchedTiles match)
		{
			var recipeAmountMessage = tile.RecipeAmountMessage();
			// The tile counts toward pending progress only if the controller accepted the flying
			// item; otherwise nothing changes.
			var successful = gameController.AddFlyingRecipeAmount(this,
			                                                      recipeAmountMessage,
			                                                      tile.tileBehaviour.transform.position,
			                                                      match.RemovalDelay, 1, 1
									      );
			if (!successful) {
				return;
			}
			UpdateForRecipeAmountMessage(recipeAmountMessage, _pendingRecipeAmounts);
			UpdateCharacterProgressAnimation();
		}

		/// <summary>
		/// True when, for every recipe type present in the match, the match holds at least as many
		/// tiles as are still needed; for example, needing 3 of a type with 2 in the match gives
		/// false. Types absent from the match are not checked.
		/// </summary>
		public bool CanProgressBeCompleteWithMatch(MatchedTiles match)
		{
			var recipeAmountMessages = new Dictionary<RecipeAmountMessage, int>();

			foreach (TileSlot tileSlot in match.TileSlots) {
				var r = tileSlot.TileObject.RecipeAmountMessage();
				if (!recipeAmountMessages.ContainsKey(r)) {
					recipeAmountMessages[r] = 0;
				}
				recipeAmountMessages[r] ++;
			}

			var recipeAmountMessagesEnumerator = recipeAmountMessages.GetEnumerator();
			while (recipeAmountMessagesEnumerator.MoveNext()) {
				var recipeAmountMessage = recipeAmountMessagesEnumerator.Current;
				if (QuantityForRecipeAmountMessage(recipeAmountMessage.Key) > recipeAmountMessage.Value) {
					return false;
				}
			}

			return true;
		}

		public int WinConditionRemaining()
		{
			var result = 0;
			var enumerator = _currentRecipeAmounts.GetEnumerator();
			while (enumerator.MoveNext()) {
				result += enumerator.Current.Value;
			}
			return result;
		}

		public int OriginalWinConditionAmount()
		{
			// Computed lazily, with 0 meaning not yet computed, so an all-zero original set is
			// re-summed on each call.
			if (_originalWinConditionAmount == 0) {
				var enumerator = _originalRecipeAmounts.GetEnumerator();
				while (enumerator.MoveNext()) {
					_originalWinConditionAmount += enumerator.Current.Value;
				}
			}
			return _originalWinConditionAmount;
		}

		public string GoalProgress()
		{
			var result = new List<string>();
			var enumerator = _originalRecipeAmounts.GetEnumerator();
			while (enumerator.MoveNext()) {
				var entry = enumerator.Current;
				// A recipe already removed from the current counts yields 0 remaining, so its
				// progress equals its full amount; for example, type 2 needing 5 with 3 left gives
				// "2/2/5", entries joined by '#'.
				var currentProgress = entry.Value-_currentRecipeAmounts.GetValueOrDefault(entry.Key);
				result.Add(string.Format("{0}/{1}/{2}", (int)entry.Key.dropIngredientType, currentProgress, entry.Value));
			}
			return string.Join("#", result.ToArray());
		}

		public bool IsCloseToWin()
		{
			return WinConditionHelper.IsCloseToWin(WinConditionRemaining(), OriginalWinConditionAmount(), _currentRecipeAmounts.Count, 
				2);
		}

		public string CloseToWinText()
		{
			if (!IsCloseToWin()) {
				return AppStrings.Instance.StringForKey("LEVEL_LOSE_UPSELL:DROP_NORMAL");
			}

			var remainingTiles = WinConditionRemaining();


			// Exactly one tile left gets its own text; larger counts are formatted into the
			// "almost" string.
			if (remainingTiles == 1) {
				return AppStrings.Instance.StringForKey("LEVEL_LOSE_UPSELL:DROP_ONE_AWAY");
			}

			return string.Format(AppStrings.Instance.StringForKey("LEVEL_LOSE_UPSELL:DROP_ALMOST"), remainingTiles);
		}

		public void CompleteGoal()
		{
			// Clearing both copies makes `ReachedGoal` true before the win is raised.
			_currentRecipeAmounts.Clear();
			_pendingRecipeAmounts.Clear();
			AppGameController.Instance.WinGame();
		}

		public bool ReachedGoal()
		{
			return RecipeAmounts.Count == 0;
		}

		public void Reset()
		{
			_animations.Clear();
		}

		public bool AddToRecipe(RecipeAmountMessage recipeAmountMessage, int amount)
		{
			return false;
		}

		public int TotalProgress
		{
			get {
				var result = 0.0f;

				var reamingRecipeAmount = 0;
				foreach (var reamingAmount in _pendingRecipeAmounts.Values) {
					reamingRecipeAmount += reamingAmount;
				}

				// For example, a total of 10 with pending counts summing to 4 gives 0.6, returned
				// as 60.
				result = (float)(_totalRecipeAmount-reamingRecipeAmount)/(float)_totalRecipeAmount;
				return (int)(result*100);
			}
		}

		void UpdateForRecipeAmountMessage(RecipeAmountMessage recipeAmountMessage, Dictionary<RecipeAmountMessage, int> recipeAmounts)
		{
			var valueToRemoveFromRecipe = 1;
			int valueForRecipe;
			recipeAmounts.TryGetValue(recipeAmountMessage, out valueForRecipe);
			// A count of 1 or less (or a missing key, read as 0) removes the entry and plays the
			// Action animation, instead of storing 0.
			if (valueForRecipe > valueToRemoveFromRecipe) {
				recipeAmounts.Update(recipeAmountMessage, valueForRecipe - valueToRemoveFromRecipe);
			} else {
				recipeAmounts.Remove(recipeAmountMessage);
				AppGameController.TriggerCharacterAnimation(CharacterAnimationType.Action);
			}

			// Win is judged on the current counts even when the pending dictionary was the one
			// updated.
			if (ReachedGoal()) {
				AppGameController.Instance.WinGame();
			}
		}

		public void UpdateCharacterProgressAnimation()
		{
			var nextProgress = TotalProgress;
			// Scanning from the highest threshold down plays only the largest one crossed; jumping
			// from 20 to 80 plays `Progress3` (75), not `Progress1`.
			for (var i = _progressThresholds.Length - 1; i >= 0; i--) {
				var t = _progressThresholds[i];
				if ((_currentProgress < t) && (nextProgress >= t)) {
					AppGameController.TriggerCharacterAnimation(CharacterAnimationType.Progress0 + i);
					break;
				}
			}

			_currentProgress = nextProgress;
		}

		public bool ShouldAddDropIngredientTile(DropIngredientTypeCountDictionary ingredientsOnScreen, int numPiecesDroppedSinceLastIngredient)
		{
			var numIngredientsOnScreen = 0;
			var result = false;

			// At least 3 ordinary pieces must have dropped since the last ingredient.
			if (numPiecesDroppedSinceLastIngredient < 3) {
				return false;
			}

			if (ReachedGoal()) {
				return false;
			}

			foreach (var pair in ingredientsOnScreen) {
				numIngredientsOnScreen = numIngredientsOnScreen + pair.Value;
			}

			// The on-screen total across all types is compared with the cap, not per type.
			if (numIngredientsOnScreen >= minAmount) {
				return false;
			}

			var enumerator = _pendingRecipeAmounts.GetEnumerator();
			while (enumerator.MoveNext()) {
				var amount = enumerator.Current;
				int amountOnScreen;
				ingredientsOnScreen.TryGetValue(amount.Key.dropIngredientType, out amountOnScreen);
				// Spawn only if some pending recipe still needs more than are already on screen.
				if (amount.Value > amountOnScreen) {
					result = true;
					break;
				}
			}
			return result;
		}

		public AppTileMessage NextFallingDropIngredientDescriptor(DropIngredientTypeCountDictionary ingredientsOnScreen, DropIngredientType lastCollectedDropIngredientType)
		{
			var tileTypeDescriptors = new List<DropIngredientType>();
			var enumerator = _pendingRecipeAmounts.GetEnumerator();

			while (enumerator.MoveNext())
			{
				var entry = enumerator.Current;

				//onscreen pieces less than amount left in recipe
				if (ingredientsOnScreen.GetValueOrDefault(entry.Key.dropIngredientType) < entry.Value) {
					tileTypeDescriptors.Add(entry.Key.dropIngredientType);
				}
			}

			DropIngredientType itemToDrop;
			// The last collected type is repeated while it is still needed; otherwise a candidate
			// is picked uniformly, since the int `Random.Range` excludes its upper bound.
			if (tileTypeDescriptors.Contains(lastCollectedDropIngredientType)) {
				itemToDrop = lastCollectedDropIngredientType;
			} else {
				itemToDrop = tileTypeDescriptors[UnityEngine.Random.Range(0, tileTypeDescriptors.Count)];
			}
			var tilePrimaryPropertyDropIngredientMessage = new TilePrimaryPropertyDropIngredientMessage();
			tilePrimaryPropertyDropIngredientMessage.type = itemToDrop;

			var message = new AppTileMessage();
			message.primary.SetProperty(TilePrimaryPropertyType.DropIngredient, tilePrimaryPropertyDropIngredientMessage);

			return message;
		}
	}
}
