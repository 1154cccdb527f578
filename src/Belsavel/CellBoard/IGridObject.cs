/*
 * Grid position, size and rotation of an object placed on a grid.
 */
using Belsavel.Core;

namespace Belsavel.CellBoard
{
	public interface IGridObject
	{
		IntVector2 GridPosition { get; }
		IntVector2 Size { get; }
		int GridRotation { get; }
	}
}
