/*
 * No-op slot view that always reports itself empty and ignores every clear, dimension and
 * highlight call.
 */
using UnityEngine;

namespace Belsavel.CellBoard
{
	public class NullGridSlotView : IGridSlotView
	{
		public bool IsEmpty()
		{
			return true;
		}

		public void ClearSlots()
		{
		}

		public void SetDimension(int width, int height)
		{
		}

		public void HighlightSlot(int x, int z, Color color)
		{
		}

		public void UnhighlightSlot(int x, int z)
		{
		}
	}
}
