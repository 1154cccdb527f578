/*
 * Presents a cell as a grid object. The cell's world X and Z are rounded to the nearest integers,
 * so (2.6, y, -0.4) maps to grid (3, 0), and size and rotation come from the cell itself.
 */
using Belsavel.Core;
using Belsavel.Items;
using UnityEngine;

namespace Belsavel.CellBoard
{
	public class CellModelGridObject : IGridObject
	{
		public CellModelGridObject(Cell cell)
		{
			_cell = cell;
		}
		
		public IntVector2 GridPosition
		{
			get 
			{
				return IntVector2.Of(Mathf.RoundToInt(_cell.Position.x), Mathf.RoundToInt(_cell.Position.z));
			}
		}
				
		public IntVector2 Size
		{
			get { return _cell.Size; }
		}
		
		public int GridRotation
		{
			get { return _cell.GridRotation; }
		}

		private Cell _cell;
	}
}
