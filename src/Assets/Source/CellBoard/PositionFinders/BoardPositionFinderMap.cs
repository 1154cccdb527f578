/*
 * Resolves a position-finder type for a cell's item category from a shared map of category to type
 * name. It returns null for an empty cell or an unresolved name.
 */
using System;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
  public class BoardPositionFinderMap
  {
    private const string kSharedFinderPrefix = "Belsavel.CellBoard.PositionFinders.";
    private const string kAppFinderPrefix = "Belsavel.Game.CellBoard.PositionFinders.";
    
    public static Type GetFinderTypeForCell(Cell cell)
    {
      if (cell.item == null)
        return null;

      var category = cell.item.Category;

      var map = Belsavel.Core.AppConstants.SharedConstants.Instance.BoardPositionFinderMap;
      if (!map.ContainsKey(category))
      {
        // An unmapped category uses the entry under 0; if that is also absent, the method returns
        // null.
        category = 0; //checking default
      }
      
      if (!map.ContainsKey(category))
      {
        return null;
      }
      
      var typeName = map[category];

      // Return shared finder first, if not found, then finder in game namespace
      var typeToReturn = Type.GetType(kSharedFinderPrefix + typeName) ?? Type.GetType(kAppFinderPrefix + typeName);
      return typeToReturn;
    }
  }
}
