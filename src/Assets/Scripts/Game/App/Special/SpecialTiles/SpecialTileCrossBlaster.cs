/*
 * Defines the cross blaster special tile. It is created where a horizontal run of three and a
 * vertical run of three share one matched tile. When applied, it clears the row and column through
 * its slot and queues the affected slots as a match.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
  /// <summary>
  /// SpecialTileCrossBlaster
  /// </summary>
  public class SpecialTileCrossBlaster : SpecialTile
  {
    static private SpecialTileType _Type { get { return SpecialTileType.CrossBlaster; } }
    public override SpecialTileType Type { get { return _Type; } }
    private static List<MatchPattern> _patterns;
    
    /// <summary>
    /// Built once and cached statically. Each sibling pair names two tiles beside the candidate on
    /// one axis: both before it, one on each side, or both after it. Pairing every horizontal
    /// choice with every vertical choice gives nine L, T and plus shapes.
    /// </summary>
    public static List<MatchPattern> Patterns
    {
      get
      {
        if (_patterns == null)
        {
          _patterns = new List<MatchPattern>();
        
          int[][] blaster_siblings = new int[][] { 
            new int[] { -1, -2 }, 
            new int[] { -1, 1 }, 
            new int[] { 1, 2 }, 
          };
        
          foreach (int[] h_sibling in blaster_siblings)
          {
            foreach (int[] v_sibling in blaster_siblings)
            {
              MatchPattern pattern = new MatchPattern(_Type);
              // For example, horizontal {-1,1} with vertical {1,2} needs (X-1,Y), (X+1,Y), (X,Y+1)
              // and (X,Y+2), which forms a T shape. The blaster goes at (X,Y), where the two runs
              // meet.
              pattern.offsets.Add (new UnityEngine.Vector2(h_sibling[0], 0));
              pattern.offsets.Add (new UnityEngine.Vector2(h_sibling[1], 0));
              pattern.offsets.Add (new UnityEngine.Vector2(0, v_sibling[0]));
              pattern.offsets.Add (new UnityEngine.Vector2(0, v_sibling[1]));
              _patterns.Add(pattern);
            }
          }
        }
        
        return _patterns;
      }
      
    }
      
   

    /// <summary>
    /// Returns true for every type, so any special tile can set off this blaster.
    /// </summary>
    public override bool AffectedBySpecialTile(SpecialTileType otherSpecialTileType)
    {
      //other special tiles always affect a blaster
      return true;
    }

    public override bool AutoActivate()
    {
      return false;
    }

    /// <summary>
    /// Works like the column blaster's Apply, but records and sweeps both slot.Y's row and slot.X's
    /// column. Both sweeps fill the same affectedSlots list.
    /// </summary>
    public override void Apply(TileSlot slot, AppBoardController boardController, SpecialTileActivation activatingSpecial)
    {
      var matchedTiles = MatchedTiles.Registry.Fetch();
      matchedTiles.activatingSpecial = new SpecialTileActivation();
      matchedTiles.activatingSpecial.origin = slot;
      matchedTiles.activatingSpecial.affectedColumns.Add(slot.X);
      matchedTiles.activatingSpecial.affectedRows.Add(slot.Y);
      matchedTiles.activatingSpecial.tileColor=slot.TileObject.TileColor;
      matchedTiles.activatingSpecial.specialTileType = SpecialTileType.CrossBlaster;
      matchedTiles.SetRemovalDelay(slot, activatingSpecial);
      
      var affectedSlots = new List<ITileSlot>();
      boardController.AddRowSlotAnimationsForBlaster(slot.X, slot.Y, affectedSlots, true, matchedTiles.RemovalDelay);
      boardController.AddColumnSlotAnimationsForBlaster(slot.X, slot.Y, affectedSlots, true, matchedTiles.RemovalDelay);

      foreach (TileSlot affectedSlot in affectedSlots)
      {
        var properties = affectedSlot.PropertiesAffectedBySpecialTileType(Type);
        if (properties.Empty())
        {
          continue; //nothing in this tile is affected
        }

        matchedTiles.TileSlots.Add(affectedSlot);
        
        //add data for the match so it will be removed/broken
        matchedTiles.affectedProperties.Update(affectedSlot, properties);
      }
      
      // The match is queued only if at least one slot was collected.
      if (matchedTiles.TileSlots.Count > 0)
      {
        boardController.levelState.matchedTiles.Add(matchedTiles);
      }
    }
  }
}
