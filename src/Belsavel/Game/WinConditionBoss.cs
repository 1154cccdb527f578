/*
 * Tracks a boss level's goal as boss hitpoints. Each recipe amount passed to
 * UpdateForRecipeAmountMessage deals one point of damage, and reaching zero calls WinGame. Matches
 * and tile removals do not change hitpoints themselves; instead they hand recipe amounts to the
 * game controller's AddFlyingRecipeAmount with this condition as the target. Progress strings and
 * lose-screen texts compare the remaining hitpoints with the starting value fixed in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using Belsavel.StaticData;
using Belsavel.Puzzle;
using Belsavel.Core.ExtensionMethods;
using Belsavel.Game.StaticData.DTO;
using Belsavel.Core;

namespace Belsavel.Game
{
    [Serializable]
    public class WinConditionBoss : IAppWinCondition
    {
        private List<RecipeAmountMessage> _recipeAmounts;
        private BoardAnimationList _animations = new BoardAnimationList();

        public int bossHitpoints;

        /// <summary>
        /// The starting hitpoints, set once at construction. GoalProgress and IsCloseToWin measure
        /// against this value.
        /// </summary>
        readonly int originalBossHitPoints;

        public WinConditionBoss(AppLevelDataMessage levelData)
        {
            _recipeAmounts = new List<RecipeAmountMessage>(levelData.appLevel.RecipeMessages());
            bossHitpoints = levelData.appLevel.goal.boss.hitpoints;
            originalBossHitPoints = bossHitpoints;
        }

        public ICollection<RecipeAmountMessage> RecipeAmounts
        {
            get
            {
                return _recipeAmounts;
            }
        }

        public int QuantityForRecipeAmountMessage(RecipeAmountMessage recipeAmountMessage)
        {
            // A boss has no per-recipe target. Because of this -1, CanProgressBeCompleteWithMatch
            // never finds a count that falls short.
            return -1;
        }

        public void UpdateForRecipeAmountMessage(RecipeAmountMessage message)
        {
            const int damageAmount = 1;
            // Clamps at zero. With 1 hitpoint left the value drops to 0; with 0 left it stays 0,
            // so it never goes negative.
            if (bossHitpoints >= damageAmount)
            {
                bossHitpoints -= damageAmount;
            }
            else
            {
                bossHitpoints = 0;
            }

            if (ReachedGoal())
            {
                AppGameController.Instance.WinGame();
            }
        }

        public void UpdateProgressWithMatchAtSlot(TileSlot tileSlot, AppGameController gameController, AppBoardController boardController, MatchedTiles match)
        {
            foreach (var property in tileSlot.properties.Values)
            {
                // Only properties that this match removes send a recipe amount, one per property.
                if (!property.ShouldBeRemoved()) continue;

                var recipeAmount = property.RecipeAmountMessage;
                gameController.AddFlyingRecipeAmount(this, recipeAmount, tileSlot.transform.position, match.RemovalDelay, 1, 1);
            }
        }

        public void UpdateProgressWithTileRemoval(Tile tile, AppGameController gameController, AppBoardController boardController, MatchedTiles match)
        {
            int num = 1;
            // Burrow tiles with nothing left to collect send nothing.
            if (tile.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Burrow &&
                tile.PrimaryPropertyForType<TilePrimaryPropertyBurrow>().collectionAmount == 0)
            {
                return;
            }

            if (tile.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Splitter)
            {
                // A splitter sends collectionAmount amounts, but at least one. For example, 3
                // sends three and 0 sends one.
                num = Math.Max(1, tile.PrimaryPropertyForType<TilePrimaryPropertySplitter>().collectionAmount);
            }

            for (int i = 0; i < num; i++)
            {
                gameController.AddFlyingRecipeAmount(this, tile.RecipeAmountMessage(), tile.tileBehaviour.transform.position, match.RemovalDelay, 1, 1);
            }
        }

        public bool CanProgressBeCompleteWithMatch(MatchedTiles match)
        {
            // Counts the match's tiles per recipe amount. Every count is at least 1, so none is
            // below the -1 quantity and the method returns true.
            var requiredQuantities = new Dictionary<RecipeAmountMessage, int>();
            foreach (TileSlot tileSlot in match.TileSlots)
            {
                var recipeAmount = tileSlot.TileObject.RecipeAmountMessage();

                if (!requiredQuantities.ContainsKey(recipeAmount))
                {
                    requiredQuantities[recipeAmount] = 0;
                }

                requiredQuantities[recipeAmount]++;
            }

            foreach (var keyValuePair in requiredQuantities)
            {
                if (QuantityForRecipeAmountMessage(keyValuePair.Key) > keyValuePair.Value)
                {
                    return false;
                }
            }

            return true;
        }

        public int WinConditionRemaining()
        {
            return bossHitpoints;
        }

        public int OriginalWinConditionAmount()
        {
            return originalBossHitPoints;
        }

        public string GoalProgress()
        {
            int damage = originalBossHitPoints - bossHitpoints;
            // Example: with 10 original hitpoints and 7 left, damage is 3 and the string is
            // "1/3/10".
            return string.Format("1/{0}/{1}", damage, originalBossHitPoints);
        }

        public bool IsCloseToWin()
        {
            int remaining = WinConditionRemaining();
            int original = OriginalWinConditionAmount();

            return WinConditionHelper.IsCloseToWin(remaining, original, 0, 1);
        }

        public string CloseToWinText()
        {
            // Chooses between three texts: not close, exactly one hitpoint left, or the "almost"
            // text formatted with the hitpoints remaining.
            if (!IsCloseToWin())
            {
                return AppStrings.Instance.StringForKey("LEVEL_LOSE_UPSELL:BOSS_NORMAL");
            }

            int remaining = WinConditionRemaining();
            if (remaining == 1)
            {
                return AppStrings.Instance.StringForKey("LEVEL_LOSE_UPSELL:BOSS_ONE_AWAY");
            }

            return string.Format(AppStrings.Instance.StringForKey("LEVEL_LOSE_UPSELL:BOSS_ALMOST"), remaining);
        }


        public void CompleteGoal()
        {
            // Forces a win by zeroing the hitpoints, however much damage was actually dealt.
            bossHitpoints = 0;

            if (ReachedGoal())
            {
                AppGameController.Instance.WinGame();
            }
        }

        public bool ReachedGoal()
        {
            return bossHitpoints <= 0;
        }

        public void Reset()
        {
            // Clears only the animation list. The hitpoints keep their current value.
            _animations.Clear();
        }

        public bool AddToRecipe(RecipeAmountMessage recipeAmountMessage, int amount)
        {
            return false; // cannot add to bosses
        }
    }
}
