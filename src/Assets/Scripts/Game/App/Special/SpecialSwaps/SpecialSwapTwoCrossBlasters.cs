/*
 * Resolves two cross blasters swapped together, centered on the second swapped slot. It records a
 * three-wide band of columns and of rows on the activation, along with the origin tile's color. It
 * spawns the combined effect prefab and runs six blaster sweeps into one shared list. Slots whose
 * properties this swap affects go into the returned MatchedTiles.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
  public class SpecialSwapTwoCrossBlasters: ISpecialSwap
  {
    public SpecialSwapTwoCrossBlasters() 
    {
    }
    public SpecialSwapType Type()
    { 
      return SpecialSwapType.TwoCrossBlasters;
    }
    
    public MatchedTiles Apply(AppBoardController boardController)
    {
      var tileSlot = boardController.levelState.slot2Swapped;
      var matchedTiles = MatchedTiles.Registry.Fetch();
      matchedTiles.activatingSpecial = new SpecialTileActivation();
      matchedTiles.activatingSpecial.origin = tileSlot;
      // For example, an origin at (2,5) records columns 1, 2 and 3 and rows 4, 5 and 6.
      matchedTiles.activatingSpecial.affectedColumns.Add(tileSlot.X-1);
      matchedTiles.activatingSpecial.affectedColumns.Add(tileSlot.X);
      matchedTiles.activatingSpecial.affectedColumns.Add(tileSlot.X+1);
      matchedTiles.activatingSpecial.affectedRows.Add(tileSlot.Y-1);
      matchedTiles.activatingSpecial.affectedRows.Add(tileSlot.Y);
      matchedTiles.activatingSpecial.affectedRows.Add(tileSlot.Y+1);
      matchedTiles.activatingSpecial.specialTileType = SpecialTileType.CrossBlaster;
      // This variant records the origin's color on the activation, which the row-plus-cross swap
      // does not.
      matchedTiles.activatingSpecial.tileColor=tileSlot.TileObject.TileColor;
      // The removal delay must be set before the sweeps, which read RemovalDelay.
      matchedTiles.SetRemovalDelay(tileSlot, null);

      //add effect assets showing the blaster did something
      PrefabLoader.InstantiateOnObject(tileSlot.gameObject, AssetRegistry.Instance.GetAssetName("CROSS_BLASTER_CROSS_BLASTER"), null);

      var affectedSlots = new List<ITileSlot>();
      
      // The three row sweeps and three column sweeps all append into the same affectedSlots list.
      boardController.AddRowSlotAnimationsForBlaster(tileSlot.X, tileSlot.Y-1, affectedSlots, false, matchedTiles.RemovalDelay);
      boardController.AddRowSlotAnimationsForBlaster(tileSlot.X, tileSlot.Y  , affectedSlots, false, matchedTiles.RemovalDelay);
      boardController.AddRowSlotAnimationsForBlaster(tileSlot.X, tileSlot.Y+1, affectedSlots, false, matchedTiles.RemovalDelay);
      boardController.AddColumnSlotAnimationsForBlaster(tileSlot.X-1, tileSlot.Y, affectedSlots, false, matchedTiles.RemovalDelay);
      boardController.AddColumnSlotAnimationsForBlaster(tileSlot.X  , tileSlot.Y, affectedSlots, false, matchedTiles.RemovalDelay);
      boardController.AddColumnSlotAnimationsForBlaster(tileSlot.X+1, tileSlot.Y, affectedSlots, false, matchedTiles.RemovalDelay);

      // A slot is collected only if it has properties affected by this swap type. Others are
      // skipped.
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
