/*
 * Plain grid slot that records its validity and occupying object, and forwards highlighting to a
 * shared slot view by its integer x and z. Its transform position is those coordinates on the y =
 * 0 plane; ContainsObject is true whenever ObjectInSlot is non-null.
 */
using UnityEngine;

namespace Belsavel.CellBoard
{
	public class GridSlot : IGridSlot
	{
		public GridSlot(int x, int z, IGridSlotView view)
		{
			_x = x;
			_z = z;
			_view = view;
		}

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
			get { return new Vector3(_x, 0, _z); }
		}

		public IGridObject ObjectInSlot
		{
			get { return _objectInSlot; }
			set { _objectInSlot = value; }
		}

		public void Highlight(Color color)
		{
			_view.HighlightSlot(_x, _z, color);
		}

		public void Unhighlight()
		{
			_view.UnhighlightSlot(_x, _z);
		}

		private int _x;
		private int _z;
		private bool _isValid;
		private IGridObject _objectInSlot;
		private IGridSlotView _view;
	}
}
