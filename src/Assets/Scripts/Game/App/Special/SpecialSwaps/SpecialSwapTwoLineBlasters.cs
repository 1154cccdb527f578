/*
 * Resolves two line blasters swapped together as one cross-shaped blast through the second swapped
 * slot. It sweeps that slot's row and column, then keeps only the slots whose properties this swap
 * affects in the returned MatchedTiles.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
  public class SpecialSwapTwoLineBlasters: ISpecialSwap
  {
    public SpecialSwapTwoLineBlasters() 
    {
    }
    public SpecialSwapType Type()
    {
      return SpecialSwapType.TwoLineBlasters;
    }
    
    public MatchedTiles Apply(AppBoardController boardController)
    {
      var tileSlot = boardController.levelState.slot2Swapped;
      var matchedTiles = MatchedTiles.Registry.Fetch();
      matchedTiles.activatingSpecial = new SpecialTileActivation();
      matchedTiles.activatingSpecial.origin = tileSlot;
      matchedTiles.activatingSpecial.affectedColumns.Add(tileSlot.X);
      matchedTiles.activatingSpecial.affectedRows.Add(tileSlot.Y);
      // Because the tile type is recorded as CrossBlaster, ActivatedByBlaster returns true for
      // this activation through its first switch.
      matchedTiles.activatingSpecial.specialTileType = SpecialTileType.CrossBlaster;
      matchedTiles.SetRemovalDelay(tileSlot, null);
      
      var affectedSlots = new List<ITileSlot>();
      // Both sweeps append to affectedSlots and use the delay set just above.
      boardController.AddRowSlotAnimationsForBlaster(tileSlot.X, tileSlot.Y, affectedSlots, false, matchedTiles.RemovalDelay);
      boardController.AddColumnSlotAnimationsForBlaster(tileSlot.X, tileSlot.Y, affectedSlots, false, matchedTiles.RemovalDelay);

      foreach (TileSlot affectedTileSlot in affectedSlots)
      {
        var properties = affectedTileSlot.PropertiesAffectedBySpecialSwapType(Type());
        if (properties.Empty())
        {
          continue; //nothing in this tile is affected
        }

        matchedTiles.TileSlots.Add(affectedTileSlot);
        
        //add data for the match so it will be removed/broken
        matchedTiles.affectedProperties.Update(affectedTileSlot, properties);
      }

      return matchedTiles;
    }
    
  }
}
