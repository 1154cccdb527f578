/*
 * Finishing an expansion marks it complete, clears the board's cached bounding rectangle and then
 * calls the base. Unknown or already completed expansions are ignored, so repeated calls do
 * nothing.
 */
namespace Belsavel.CellBoard
{
	public class AppBoardExpansionFeatureModel : BoardExpansionFeatureModel
	{
		public override void FinishUserExpansion(int expansionId, int groundTileId)
		{
			UserExpansionMessage userExpansion = UserExpansion(expansionId);
			if (userExpansion == null || userExpansion.IsComplete)
			{
				return;
			}
			userExpansion.IsComplete = true;
			BoardModel.ClearBoundingRectCache();
			base.FinishUserExpansion(expansionId, groundTileId);
		}
	}
}
