/*
 * Scene-object grid slot that is valid until set otherwise and reports its transform's world
 * position. It forwards highlighting to a GridSlotHighlight on itself or a child, and does nothing
 * when there is none.
 */
using UnityEngine;

namespace Belsavel.CellBoard
{
	public class SimpleGridSlot : MonoBehaviour, IGridSlot
	{
		private bool _isValid = true;
		private IGridObject _objectInSlot;

		public bool ContainsObject
		{
			get { return _objectInSlot != null; }
		}

		public bool IsValid
		{
			get { return _isValid; }
			set { _isValid = value; }
		}

		public Vector3 TransformPosition
		{
			get { return transform.position; }
		}

		public IGridObject ObjectInSlot
		{
			get { return _objectInSlot; }
			set { _objectInSlot = value; }
		}

		public void Highlight(Color color)
		{
			// Looked up on every call rather than cached, so a highlight added later is still
			// found.
			var slotHighlight = GetComponentInChildren<GridSlotHighlight>();
			if (slotHighlight != null)
			{
				slotHighlight.HighlightSlot(color);
			}
		}

		public void Unhighlight()
		{
			var slotHighlight = GetComponentInChildren<GridSlotHighlight>();
			if (slotHighlight != null)
			{
				slotHighlight.UnhighlightSlot();
			}
		}
	}
}
