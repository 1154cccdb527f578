/*
 * Position finder that recommends no point, returning null for any cell.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.CellBoard.PositionFinders
{
  public class NullBoardPositionFinder : IBoardPositionFinder
  {
    public TransformData? GetRecommendedPointForNewItem(Cell cell, BoardManager boardManager)
    {
      return null;
    }
  }
}
