using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Puzzle;
using Debug = UnityEngine.Debug;
namespace Belsavel.Game
{
  /// <summary>
  /// A pattern is a list of offsets from an anchor slot. The pattern fits when every offset lands
  /// on a board slot that is part of the match.
  /// </summary>
  public class MatchPattern
  {
    public SpecialTileType type;
    public List<UnityEngine.Vector2> offsets = new List<UnityEngine.Vector2>();
    
    public MatchPattern(SpecialTileType type_)
    {
      this.type = type_;
    }

    /// <summary>
    /// Checks if a single entry of the pattern matches the results.  If so, returns 
    /// the TileSlot of the entry that should get the special tile
    /// </summary>
    /// <returns>The slot to create the special tile in
    /// </returns>
    public TileSlot CreateForMatch(MatchedTiles matchedTiles, IPuzzleBoard board)
    {

      // Each matched slot is tried as the anchor, in TileSlots order, and the first that fits
      // wins. With empty offsets the first matched slot fits. Example: offsets (-1,0),(1,0),(2,0)
      // on a run at x=3..6 pick the slot at x=4.
      TileSlot special_slot = null;
      Boolean patternFound = true;
      
      foreach (TileSlot matched_slot in matchedTiles.TileSlots)
      {
        patternFound = true;
        
        foreach (var offset in offsets)
        {
          special_slot = board.SlotAtPosition<TileSlot>(matched_slot.X +  (int)offset.x, matched_slot.Y + (int)offset.y);
          // An offset that falls off the board rules out this anchor.
          if (special_slot == null)
          {
            patternFound = false;
            break;
          }
          
          if (!matchedTiles.TileSlots.Contains(special_slot))
          {
            patternFound = false;
            break;
          }
        }

        if (patternFound)
        {
          return matched_slot;
        }
      }

      return null;
    }

  }
  
  
  
}
