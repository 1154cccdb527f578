/*
 * Describes one activation of a special tile or special swap: its origin, color, bonus, removal
 * delay, and the columns and rows it covers. Swap and tile Apply methods fill it in on each
 * MatchedTiles they build.
 */
using System.Collections.Generic;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
  /// <summary>
  /// SpecialTileActivation
  /// </summary>
  public class SpecialTileActivation
  {
    public Tile.Color tileColor;
    public SpecialTileType specialTileType; //only used in special tile activations
    public SpecialSwapType specialSwapType; //used for special swaps
    public BonusType bonusType; //target points, time gained, etc 
    public TileSlot origin;
    /// <summary>
    /// These are HashSets, so adding the same column or row twice leaves a single entry.
    /// </summary>
    public HashSet<int> affectedColumns = new HashSet<int>();
    public HashSet<int> affectedRows = new HashSet<int>();
    public float removalDelay;
    
    /// <summary>
    /// ActivatedByBlaster
    /// </summary>
    public bool ActivatedByBlaster()
    {
      // Returns true if either the tile type or the swap type is blaster-based. For example, a
      // TwoCrossBlasters swap returns true even when specialTileType is unset. Type destroyer
      // tiles and swaps not listed here return false.
      switch (specialTileType)
      {
          case SpecialTileType.RowBlaster:
          case SpecialTileType.ColumnBlaster:
          case SpecialTileType.CrossBlaster:
            return true;
      }
      
      switch (specialSwapType)
      {
        case SpecialSwapType.TwoLineBlasters:
        case SpecialSwapType.RowBlasterPlusCrossBlaster:
        case SpecialSwapType.ColumnBlasterPlusCrossBlaster:
        case SpecialSwapType.TwoCrossBlasters:
          return true;
      }
      
      return false;
    }
  }
}
