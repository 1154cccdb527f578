/*
 * Adds placement checks and neighbourhood queries to any IGrid using only its slot lookups.
 */
using System.Collections.Generic;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
	public static class IGridExtensions
	{
		public static bool IsObjectPlacementValid(this IGrid grid, IGridObject gridObject)
		{
			List<IGridSlot> slots = grid.GetSlotsOccupiedByObject(gridObject);
			// A slot count that differs from the footprint area fails placement; a 2x3 object must
			// get exactly 6 slots.
			if (slots.Count != gridObject.Size.x * gridObject.Size.y)
			{
				return false;
			}
			foreach (IGridSlot slot in slots)
			{
				if (!slot.IsValid)
				{
					return false;
				}
				// A slot already held by this same object is allowed, so an object on the grid can
				// be rechecked in place.
				if (slot.ContainsObject && slot.ObjectInSlot != gridObject)
				{
					return false;
				}
			}
			return true;
		}

		public static List<IGridSlot> GetSlotsAdjacentToObject(this IGrid grid, IGridObject gridObject, int distance = 0, bool ring = false)
		{
			var slots = new List<IGridSlot>();
			// The box extends distance + 1 slots past each edge. For a 1x1 object at (5, 5) with
			// distance 0, x and y run from 4 to 6, giving 8 neighbours. With ring true, only the
			// outer border of the box is kept, which changes the result only for distance 1 and
			// up. Missing slots are skipped.
			int reach = distance + 1;
			int minX = gridObject.GridPosition.x - reach;
			int maxX = gridObject.GridPosition.x + gridObject.Size.x - 1 + reach;
			int minY = gridObject.GridPosition.y - reach;
			int maxY = gridObject.GridPosition.y + gridObject.Size.y - 1 + reach;
			IntRect footprint = gridObject.GridRect();

			for (int x = minX; x <= maxX; ++x)
			{
				for (int y = minY; y <= maxY; ++y)
				{
					IntVector2 position = IntVector2.Of(x, y);
					if (footprint.Contains(position))
					{
						continue;
					}
					if (ring && x != minX && x != maxX && y != minY && y != maxY)
					{
						continue;
					}
					slots.AddIfNotNull(grid.GetSlotAtPosition(position));
				}
			}
			return slots;
		}
	}
}
