/*
 * Supplies placement checks for a cell, its model-space position, its occupied and adjacent free
 * positions, and adjacent cells. The nearest free position is nullable, so there can be no result.
 */
using UnityEngine;

namespace Belsavel.CellBoard
{
	public interface ICellDataSource
	{
		bool ShouldCellsClampOnModel { get; }

		bool IsCellPlacementValid(Cell cell);
		bool IsCellInsideModelBoundaries(Cell cell);
		bool IsAlreadyPurchasedCell(Cell cell);

		Vector3 GetCellPositionInModelSpace(Cell cell);
		float GetCellDistanceToCenter(Cell cell);
		Vector3[] GetPositionsOccupiedByCell(Cell cell);
		Vector3[] GetPositionsOccupiedByCellModel(Cell cell);
		Vector3? GetNearestFreePositionFromCell(Cell cell);

		Cell[] GetCellsAdjacentToCell(Cell cell);
		Vector3[] GetFreePositionsAdjacentToCell(Cell cell, int layer);
	}
}
