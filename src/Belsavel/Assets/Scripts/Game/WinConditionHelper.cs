// This class containes code that's shared between the win condition classes.
// Our pattern for win conditions has a base interface and several
// classes implementing them. Any shared code should be in this file,
// but the existence of this file is to be avoided when possible!
using Belsavel.Core;

namespace Belsavel.Game
{
    /// <summary>
    /// Shared close-to-win check used by the win condition classes.
    /// </summary>
    public class WinConditionHelper
    {
        public static bool IsCloseToWin(int winConditionRemaining,
                                        int originalWinConditionAmount,
                                        int currentRecipeTypesRemaining,
                                        int levelType)
        {
            // A zero original total yields 0% remaining rather than dividing by zero.
            float percentRemaining = originalWinConditionAmount == 0 ? 0 : ((float) winConditionRemaining / (float) originalWinConditionAmount);
            float baseRelativePercentRemaining = Singleton<AppConstants>.Instance.CloseToWinRelativePercentRemaining.GetValueOrDefault(levelType);
            int baseRelativeTypeRemaining = Singleton<AppConstants>.Instance.CloseToWinRelativeTypeRemaining.GetValueOrDefault(levelType);
            int baseAbsoluteTotalRemaining = Singleton<AppConstants>.Instance.CloseToWinAbsoluteTotalRemaining.GetValueOrDefault(levelType);
            int baseAbsoluteOriginalAmount = Singleton<AppConstants>.Instance.CloseToWinAbsoluteOriginalAmount.GetValueOrDefault(levelType);

            // Relative rule: few recipe types left and a small share remaining, for example 2 of
            // 20 (0.1).
            if (currentRecipeTypesRemaining <= baseRelativeTypeRemaining && percentRemaining <= baseRelativePercentRemaining)
            {
                return true;
            }

            // Absolute rule: few items left, applied only to levels whose original total exceeds
            // the threshold, so small levels don't count as close from the start.
            if (winConditionRemaining <= baseAbsoluteTotalRemaining && originalWinConditionAmount > baseAbsoluteOriginalAmount)
            {
                return true;
            }

            return false;
        }
    }
}
