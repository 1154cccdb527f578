/*
 * Tracks a recipe-style level goal: a count per recipe kind that must be collected before the
 * level is won. Counts start as a copy of the level's recipe amounts. Tile removals and slot
 * property removals spawn flying collectibles through the game controller.
 * UpdateForRecipeAmountMessage takes one unit off a kind and drops the kind once its last unit is
 * collected, and the game is won when no kinds remain. The original counts stay untouched and feed
 * totals, progress strings and the close-to-win check.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Puzzle;
using Belsavel.Audio;
using UnityEngine;

namespace Belsavel.Game
{
	[Serializable]
	public class WinConditionRecipe : IAppWinCondition
	{
		#region Constants
		public const string SFX_GOALPIECE_COLLECT = "sfx_goalpiece_collect.wav";
		
		#endregion
		/// <summary>
		/// Never changed after construction; serves as the baseline for totals and progress.
		/// </summary>
		private readonly Dictionary<RecipeAmountMessage, int> _originalRecipeAmounts;
		/// <summary>
		/// A kind is removed once fully collected, so Count equals the number of unfinished kinds.
		/// </summary>
		private Dictionary<RecipeAmountMessage, int> _currentRecipeAmounts;
		/// <summary>
		/// Cached sum of the original amounts; 0 means not computed yet.
		/// </summary>
		private int _originalWinConditionAmount;
		private BoardAnimationList _animations = new BoardAnimationList();	
		
		public WinConditionRecipe(AppLevelDataMessage levelData)
		{
			_originalRecipeAmounts = levelData.appLevel.RecipeAmounts();
			_currentRecipeAmounts = new Dictionary<RecipeAmountMessage, int>(_originalRecipeAmounts);
		}
		
		#region IWinCondition impl
		public ICollection<RecipeAmountMessage> RecipeAmounts
		{
			get { return _currentRecipeAmounts.Keys; }
		}
		#endregion

		#region Public Methods ///////////////////////////////////////////////////////////
				
		
		public int QuantityForRecipeAmountMessage(RecipeAmountMessage recipeAmountMessage)
		{
			var quantity = 0;
			_currentRecipeAmounts.TryGetValue(recipeAmountMessage, out quantity);
			return quantity;
		}
		
		public void UpdateForRecipeAmountMessage(RecipeAmountMessage recipeAmountMessage)
		{
			var decrementAmount = 1;
			int quantity;												// Grab the recipe quantity
			_currentRecipeAmounts.TryGetValue(recipeAmountMessage, out quantity);							
			// Example: quantity 3 becomes 2 and a sound plays; a quantity of 1, 0 or a missing key
			// removes the kind and plays the character action animation.
			if( quantity > decrementAmount )							// More quantity remains, so decrement it
			{
				_currentRecipeAmounts.Update(recipeAmountMessage, quantity - decrementAmount);
				Singleton<AudioController>.Instance.PlaySFXNoOverlap(SFX_GOALPIECE_COLLECT, 10, 1f);
			} 
			else														// Last recipe item fulfilled - Remove the key
			{
				_currentRecipeAmounts.Remove(recipeAmountMessage);	
				AppGameController.TriggerCharacterAnimation(CharacterAnimationType.Action);
			}
			
			// Checked after every update, so the call that removes the last kind wins the game.
			if (ReachedGoal())
			{
				AppGameController.Instance.WinGame();
			}
		}
		
		public bool AddToRecipe(RecipeAmountMessage recipeAmountMessage, int amount)
		{
			// Only kinds still outstanding can be increased, and a finished kind is not re-added;
			// for example, 2 plus an amount of 3 gives 5.
			if (!RecipeAmounts.Contains(recipeAmountMessage))
			{
				return false;	
			}
			
			var quantity = 0;
			_currentRecipeAmounts.TryGetValue(recipeAmountMessage, out quantity);
			_currentRecipeAmounts.Update(recipeAmountMessage, quantity + amount);
			
			return true;
		}

        //////////////////////////////IAppWinCondition impl

		
		public void UpdateProgressWithMatchAtSlot(TileSlot tileSlot, 
			AppGameController gameController, AppBoardController boardController, MatchedTiles match)
		{
			foreach (TileSlotProperty tileSlotProperty in tileSlot.properties.Values)
			{
				if (!tileSlotProperty.ShouldBeRemoved())
				{
					continue;
				}
				
				gameController.AddFlyingRecipeAmount(this, tileSlotProperty.RecipeAmountMessage, 
					tileSlot.transform.position, match.RemovalDelay);
			}
		}
		
		public void UpdateProgressWithTileRemoval(Tile tile, AppGameController gameController, 
			AppBoardController boardController, MatchedTiles match) 
		{
			var flyingAmount = 1;
			
			// A burrow with no collection amount produces nothing. A splitter produces its
			// collection amount, but at least one: 0 gives 1 and 4 gives 4. Any other tile
			// produces one.
			if (tile.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Burrow && 
				tile.PrimaryPropertyForType<TilePrimaryPropertyBurrow>().collectionAmount == 0)
			{
				return;
			}
			
			else if (tile.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Splitter)
			{
				flyingAmount = Math.Max(1, tile.PrimaryPropertyForType<TilePrimaryPropertySplitter>().collectionAmount);
			}
			
			for(int i = 0; i < flyingAmount; i++)
			{		
				gameController.AddFlyingRecipeAmount(this, tile.RecipeAmountMessage(), 
					tile.tileBehaviour.transform.position, match.RemovalDelay);
			}
		}

		/// <summary>
		/// Tallies the matched tiles per kind, then returns false as soon as any kind still needs
		/// more than the match provides. Example: 3 outstanding and 2 matched gives false; 2
		/// outstanding and 3 matched gives true. Kinds not in the recipe count as 0 outstanding.
		/// </summary>
		public bool CanProgressBeCompleteWithMatch( MatchedTiles match )
		{
			// Check recipe amounts from recipe items in matched slots 
			var recipeAmountsFromMatchedSlots = new Dictionary<RecipeAmountMessage, int>();
			foreach (TileSlot tileSlot in match.TileSlots)
			{
				var recipeAmountMessage = tileSlot.TileObject.RecipeAmountMessage();
				if (!recipeAmountsFromMatchedSlots.ContainsKey(recipeAmountMessage))
				{
					recipeAmountsFromMatchedSlots[recipeAmountMessage] = 0;	
				}
				
				recipeAmountsFromMatchedSlots[recipeAmountMessage] += 1;
			}

			// Compare them to recipe requirements
			foreach( var recipeAmount in recipeAmountsFromMatchedSlots )
			{
				if( this.QuantityForRecipeAmountMessage(recipeAmount.Key) > recipeAmount.Value )
				{
					return false;
				} 
			}
			return true;
		}	
		
		public int WinConditionRemaining()
		{
			var toCollect = 0;
			foreach( var recipeAmount in _currentRecipeAmounts )
			{
				toCollect += recipeAmount.Value;
			}			
			return toCollect;
		}

		public int OriginalWinConditionAmount()
		{
			// Computed lazily; if the original amounts sum to 0, the loop simply runs again on
			// every call.
			if (_originalWinConditionAmount==0)
			{
				foreach( var recipeAmount in _originalRecipeAmounts )
				{
					_originalWinConditionAmount += recipeAmount.Value;
				}			
			}
			return _originalWinConditionAmount;
		}

		public string GoalProgress()
		{
			var goalParts = new List<string>();
			foreach( var keyValuePair in _originalRecipeAmounts )																 
			{																							
				// Collected so far is original minus remaining; a finished kind is missing from
				// the current counts and defaults to 0, which yields the full original amount.
				int currentQuanitity = keyValuePair.Value - _currentRecipeAmounts.GetValueOrDefault(keyValuePair.Key);
				string toDecrementRecipeAmount = string.Empty;
				// The key is the slot property type and the primary property type as three
				// zero-padded digits each, followed by the unpadded colour. For example, 5, 12 and
				// 3 give "0050123", and an entry reads "0050123/2/4".
				toDecrementRecipeAmount += ((int)keyValuePair.Key.tileSlotPropertyType).ToString("000");
				toDecrementRecipeAmount += ((int)keyValuePair.Key.tilePrimaryPropertyType).ToString("000");
				toDecrementRecipeAmount += ((int)keyValuePair.Key.tileColor).ToString("0");
				goalParts.Add(string.Format("{0}/{1}/{2}", toDecrementRecipeAmount, currentQuanitity, keyValuePair.Value));
			}
			return string.Join("#", goalParts.ToArray()); 
		}

        public bool IsCloseToWin()
        {
            return WinConditionHelper.IsCloseToWin(WinConditionRemaining(), OriginalWinConditionAmount(), _currentRecipeAmounts.Count, (int)LevelType.Recipe);
        }

        public string CloseToWinText()
        {
            if(!IsCloseToWin())
            {
                return AppStrings.Instance.StringForKey("LEVEL_LOSE_UPSELL:RECIPE_NORMAL");
            }
            
            var remaining = WinConditionRemaining();
            if(remaining == 1)
            {
                return AppStrings.Instance.StringForKey("LEVEL_LOSE_UPSELL:RECIPE_ONE_AWAY");
            }
            else
            {
                return string.Format(AppStrings.Instance.StringForKey("LEVEL_LOSE_UPSELL:RECIPE_ALMOST"), remaining);
            }
        }

        public void CompleteGoal()
        {
            // Clearing the counts makes ReachedGoal true before the win is triggered.
            _currentRecipeAmounts.Clear();
            AppGameController.Instance.WinGame();
        }

        public bool ReachedGoal()
        {
            var anyRecipesRemaining = (_currentRecipeAmounts.Count != 0);
            return !anyRecipesRemaining;
        }

        public void Reset()
        {
            _animations.Clear();
        }
		
		#endregion
	}

}
