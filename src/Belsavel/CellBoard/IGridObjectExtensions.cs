/*
 * Turns a grid object's position and size into an IntRect and tests whether two objects are
 * adjacent by their rects. It returns false for null or identical objects.
 */
using Belsavel.Core;

namespace Belsavel.CellBoard
{
	public static class IGridObjectExtensions
	{
		public static IntRect GridRect(this IGridObject gridObject)
		{
			return new IntRect(gridObject.GridPosition.x, gridObject.GridPosition.y, gridObject.Size.x, gridObject.Size.y);
		}

		public static bool IsAdjacentToGridObject(IGridObject gridObject, IGridObject otherObject)
		{
			if (gridObject == null || otherObject == null || gridObject == otherObject)
			{
				return false;
			}
			return gridObject.GridRect().Adjacent(otherObject.GridRect());
		}
	}
}
