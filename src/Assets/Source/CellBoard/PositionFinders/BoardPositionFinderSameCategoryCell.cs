/*
 * Suggests where to place a new item. It picks a free spot next to the first same-category cell,
 * by board-center order, that has one; otherwise the nearest free spot to the first cell; or, with
 * no such cells, the nearest free spot to the board center.
 */
using UnityEngine;
using System.Collections.Generic;
using Belsavel.Core;

namespace Belsavel.CellBoard.PositionFinders
{
  public class BoardPositionFinderSameCategoryCell : IBoardPositionFinder
  {
    public TransformData? GetRecommendedPointForNewItem(Cell cell, BoardManager boardManager)
    {
      // The passed cell's item must be non-null, since its category is read directly.
      var cells = Cell.GetCellsWithCategory(cell.item.Category);
      if (cells.IsEmpty())
      {
        var point = boardManager.GetNearestFreePositionFromPoint(boardManager.BoardCenter);
        return TransformData.MakeNullable(point);
      }
      
      var cList = new List<Cell>(cells);
      cList.Sort(Cell.CompareCellsByDistanceToBoardCenter);

      foreach (var sameCell in cList)
      {
        var freePositions = boardManager.GetFreePositionsAdjacentToCell(sameCell);
        if (!freePositions.IsEmpty())
        {
          // Takes the first free adjacent position and copies that neighbour's rotation.
          return new TransformData(freePositions.GetFirst(), sameCell.transform.rotation);
        }
      }
      
      var closestCell = cList.GetFirst();
      var nearestFreePosition = boardManager.GetNearestFreePositionFromCell(closestCell);
      return TransformData.MakeNullable(nearestFreePosition, closestCell.transform.rotation);
    }
  }
}
