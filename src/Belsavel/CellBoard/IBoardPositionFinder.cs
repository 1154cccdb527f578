/*
 * Returns an optional recommended transform for placing a new cell on a board.
 */
using Belsavel.Core;

namespace Belsavel.CellBoard
{
	public interface IBoardPositionFinder
	{
		TransformData? GetRecommendedPointForNewItem(Cell cell, BoardManager boardManager);
	}
}
