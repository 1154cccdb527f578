/*
 * Contract for a level goal. It tracks counts per recipe, updates progress from matches and tile
 * removals, reports the remaining and original amounts and goal text, gives close-to-win hints,
 * and can complete or reset the goal.
 */
using System.Collections.Generic;

namespace Belsavel.Game
{
    public interface IAppWinCondition
    {
        ICollection<RecipeAmountMessage> RecipeAmounts { get; }
        int QuantityForRecipeAmountMessage(RecipeAmountMessage recipeAmountMessage);
        void UpdateForRecipeAmountMessage(RecipeAmountMessage recipeAmountMessage);
        /// <summary>
        /// The result reports whether the amount was added for that recipe.
        /// </summary>
        bool AddToRecipe(RecipeAmountMessage recipeAmountMessage, int amount);
        void UpdateProgressWithMatchAtSlot(TileSlot tileSlot, AppGameController gameController, AppBoardController boardController, MatchedTiles match);
        void UpdateProgressWithTileRemoval(Tile tile, AppGameController gameController, AppBoardController boardController, MatchedTiles match);
        /// <summary>
        /// This asks whether a pending match could finish the goal, before progress is updated.
        /// </summary>
        bool CanProgressBeCompleteWithMatch(MatchedTiles match);
        int WinConditionRemaining();
        int OriginalWinConditionAmount();
        string GoalProgress();
        bool IsCloseToWin();
        string CloseToWinText();
        void CompleteGoal();
        bool ReachedGoal();
        void Reset();
    }
}
