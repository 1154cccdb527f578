/*
 * Defines the column blaster special tile. It is created where four matched tiles lie in a
 * horizontal line. When applied, it clears its own column and queues the affected slots as a
 * match.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
  /// <summary>
  /// SpecialTileColumnBlaster
  /// </summary>
  public class SpecialTileColumnBlaster : SpecialTile
  {
    static private SpecialTileType _Type { get { return SpecialTileType.ColumnBlaster; } }
    public override SpecialTileType Type { get { return _Type; } }
    private static List<MatchPattern> _patterns = null;
    
    
    /// <summary>
    /// Built lazily on first access and shared by all instances. The offsets X-1, X+1 and X+2 mean
    /// MatchPattern.CreateForMatch needs four matched tiles in a horizontal run, and the blaster is
    /// placed at the second tile from the left.
    /// </summary>
    public static List<MatchPattern> Patterns
    {
      get
      {
        if (_patterns == null)
        {
          _patterns = new List<MatchPattern>();
       
          MatchPattern pattern = new MatchPattern(_Type);
          pattern.offsets.Add(new UnityEngine.Vector2(-1,0));
          pattern.offsets.Add(new UnityEngine.Vector2( 1,0));
          pattern.offsets.Add(new UnityEngine.Vector2( 2,0));
          _patterns.Add(pattern);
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
    /// Builds a pooled MatchedTiles for the column through slot, with the delay derived from the
    /// triggering activation. It then sweeps the column and keeps the slots with affected
    /// properties. The result is queued on levelState rather than returned.
    /// </summary>
    public override void Apply(TileSlot slot, AppBoardController boardController, SpecialTileActivation activatingSpecial)
    {
      var matchedTiles = MatchedTiles.Registry.Fetch();
      matchedTiles.activatingSpecial = new SpecialTileActivation();
      matchedTiles.activatingSpecial.origin = slot;
      matchedTiles.activatingSpecial.affectedColumns.Add(slot.X);
      matchedTiles.activatingSpecial.tileColor=slot.TileObject.TileColor;
      matchedTiles.activatingSpecial.specialTileType = SpecialTileType.ColumnBlaster;
      matchedTiles.SetRemovalDelay(slot, activatingSpecial);
      
      var affectedSlots = new List<ITileSlot>();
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
      
      // When nothing in the column is affected, the MatchedTiles is not added to
      // levelState.matchedTiles.
      if (matchedTiles.TileSlots.Count > 0)
      {
        boardController.levelState.matchedTiles.Add(matchedTiles);
      }
    }
  }
}
