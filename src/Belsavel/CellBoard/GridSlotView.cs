/*
 * Creates highlight objects lazily, one per (x, z) coordinate, as children of this transform, and
 * reuses them for later highlights. Unhighlighting a coordinate that was never highlighted does
 * nothing, and ClearSlots destroys every created highlight and empties the map.
 */
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
	public class GridSlotView : MonoBehaviour, IGridSlotView
	{
		public GridSlotHighlight slotPrefab;

		private Dictionary<IntVector2, GridSlotHighlight> _slots = new Dictionary<IntVector2, GridSlotHighlight>();

		public bool IsEmpty()
		{
			return _slots.Count == 0;
		}

		public void ClearSlots()
		{
			foreach (GridSlotHighlight slot in _slots.Values)
			{
				Destroy(slot.gameObject);
			}
			_slots.Clear();
		}

		public void SetDimension(int width, int height)
		{
		}

		public void HighlightSlot(int x, int z, Color color)
		{
			GridSlotHighlight slot;
			if (!_slots.TryGetValue(IntVector2.Of(x, z), out slot))
			{
				// The first highlight at a coordinate instantiates the prefab at local (x, 0, z)
				// and caches it under that key.
				slot = Instantiate(slotPrefab.gameObject, transform).GetComponent<GridSlotHighlight>();
				slot.name = string.Format("Slot x:{0} z:{1}", x, z);
				slot.transform.localPosition = new Vector3(x, 0, z);
				_slots[IntVector2.Of(x, z)] = slot;
			}
			slot.HighlightSlot(color);
		}

		public void UnhighlightSlot(int x, int z)
		{
			GridSlotHighlight slot;
			if (_slots.TryGetValue(IntVector2.Of(x, z), out slot))
			{
				slot.UnhighlightSlot();
			}
		}
	}
}
