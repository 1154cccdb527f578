/*
 * Tracks wall decorations on two one-cell-thick grids. The X grid keeps the bounding rect's
 * horizontal extent and the Z grid keeps its vertical extent. Each object is routed to one grid by
 * its GridRotation. Placing an object first removes it from both grids, so it is registered on at
 * most one of them.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
	public class WallDecoGrid : MonoBehaviour
	{
		private BoardGrid _xGrid = new BoardGrid();
		private BoardGrid _zGrid = new BoardGrid();

		public IGrid XGrid
		{
			get { return _xGrid; }
		}

		public IGrid ZGrid
		{
			get { return _zGrid; }
		}

		public static WallOrientation GetWallOrientation(IGridObject gridObject)
		{
			// A GridRotation of 0 or 180 gives X and 90 or 270 gives Z, the same rule
			// WallBlock.Orientation applies to its transform.
			return (gridObject.GridRotation % 180) == 0 ? WallOrientation.X : WallOrientation.Z;
		}

		public void SetupWithBoundingRect(IntRect boundingRect)
		{

			IntRect xRect = new IntRect(boundingRect.xMin, 0, boundingRect.width, 1);
			IntRect zRect = new IntRect(0, boundingRect.yMin, 1, boundingRect.height);
			_xGrid.SetupWithBoundingRects(xRect, new System.Collections.Generic.List<IntRect> { xRect });
			_zGrid.SetupWithBoundingRects(zRect, new System.Collections.Generic.List<IntRect> { zRect });
		}

		public IGrid GridForObject(IGridObject gridObject)
		{
			return GetWallOrientation(gridObject) == WallOrientation.X ? XGrid : ZGrid;
		}

		public bool IsObjectPlacementValid(IGridObject gridObject)
		{
			return GridForObject(gridObject).IsObjectPlacementValid(gridObject);
		}

		public void ObjectPlacedOnGrid(IGridObject gridObject)
		{
			// Removing from both grids first means an object whose rotation changed is not left
			// registered on the grid it used to belong to.
			XGrid.ObjectRemovedFromGrid(gridObject);
			ZGrid.ObjectRemovedFromGrid(gridObject);
			GridForObject(gridObject).ObjectPlacedOnGrid(gridObject);
		}

		public void ObjectRemovedFromGrid(IGridObject gridObject)
		{
			XGrid.ObjectRemovedFromGrid(gridObject);
			ZGrid.ObjectRemovedFromGrid(gridObject);
		}
	}
}
