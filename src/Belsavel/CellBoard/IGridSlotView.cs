/*
 * Draws slot highlights by integer grid coordinates and can be cleared or given dimensions.
 */
using UnityEngine;

namespace Belsavel.CellBoard
{
	public interface IGridSlotView
	{
		bool IsEmpty();
		void ClearSlots();
		void SetDimension(int width, int height);
		void HighlightSlot(int x, int z, Color color);
		void UnhighlightSlot(int x, int z);
	}
}
