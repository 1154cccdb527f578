/*
 * Immutable IGridObject that holds a grid position, rotation and size set once in the constructor;
 * with no setters, any change needs a new instance.
 */
using Belsavel.Core;

namespace Belsavel.CellBoard
{
	public class GridObject : IGridObject
	{
		public GridObject(IntVector2 gridPosition, int gridRotation, IntVector2 size)
		{
			_gridPosition = gridPosition;
			_gridRotation = gridRotation;
			_size = size;
		}

		public IntVector2 GridPosition
		{
			get { return _gridPosition; }
		}

		public IntVector2 Size
		{
			get { return _size; }
		}

		public int GridRotation
		{
			get { return _gridRotation; }
		}

		private IntVector2 _gridPosition;
		private int _gridRotation;
		private IntVector2 _size;
	}
}
