using System;
using System.Collections.Generic;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
  public class SpecialSwapTypeDestroyer: ISpecialSwap
  {
    public SpecialSwapTypeDestroyer() 
    {
    }

    public SpecialSwapType Type()
    { 
      return SpecialSwapType.TypeDestroyer;
    }
    
    /// <summary>
    /// This removes every tile of the other swapped tile's color. It then flags the neighbors of
    /// removed tiles that can take damage from an adjacent match.
    /// </summary>
    public MatchedTiles Apply(AppBoardController boardController)
    {
      var matchedTiles = MatchedTiles.Registry.Fetch();
      matchedTiles.TileSlots.Add(boardController.levelState.slot1Swapped);
      matchedTiles.TileSlots.Add(boardController.levelState.slot2Swapped);
      
      Tile.Color otherColor;
      UnityEngine.Vector3 specialTilePosition;
      // Slot1 is treated as the destroyer only when its primary property is Special; otherwise
      // slot2 is.
      if (boardController.levelState.slot1Swapped.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Special)
      {
        specialTilePosition = boardController.levelState.slot1Swapped.gameObject.transform.position;
        otherColor = boardController.levelState.slot2Swapped.TileObject.TileColor;
      }
      else
      {
        specialTilePosition = boardController.levelState.slot2Swapped.gameObject.transform.position;
        otherColor = boardController.levelState.slot1Swapped.TileObject.TileColor;
      }
      

      var enumerator = boardController.Board.SlotWithTileEnumerator<TileSlot>();
      while (enumerator.MoveNext())
      {
        var tileSlot = enumerator.Current;
        var primaryPropertyType = tileSlot.TileObject.PrimaryProperty.PropertyType();
        if (tileSlot.TileObject.TileColor != otherColor)
        {
          continue;
        }
        // Breakable and Pinata tiles of the target color are never removed by the destroyer.
        if (primaryPropertyType == TilePrimaryPropertyType.Breakable)
        {
          continue;
        }
        if (primaryPropertyType == TilePrimaryPropertyType.Pinata)
        {
          continue;
        }
        var properties = tileSlot.PropertiesAffectedBySpecialSwapType(Type());
        if (properties.Empty())
        {
          continue; //nothing in this tile is affected
        }

        matchedTiles.TileSlots.Add(tileSlot);
        
        //add data for the match so it will be removed/broken
        matchedTiles.affectedProperties.Update(tileSlot, properties);

        var specialTileStartPosition = specialTilePosition;
        var affectedTileSlot = tileSlot;
        // None means the matched tiles are removed rather than converted.
        var boardAnimation = BoardAnimationSpecialSwapTypeDestroyer.MakeObject(specialTileStartPosition, affectedTileSlot, SpecialTileType.None);
        boardController.levelState.boardAnimations.Add(boardAnimation);
      }
      
      //mark the tiles that have been matched as having a potential adjacent match
      HashSet<TileSlot> neighborsOfAffected = new HashSet<TileSlot>();
      // Slots that FindMatchForTileSlot already reports as adjacent match slots are collected
      // here, so the pass below skips them. One results object serves every call.
      MatchedTiles results = MatchedTiles.Registry.Fetch();
      foreach (TileSlot tileSlot in matchedTiles.TileSlots)
      {
        //get the neighbors of affected tiles
        boardController.Board.MatchFinder.FindMatchForTileSlot(tileSlot, results);
        foreach (TileSlot neighborSlot in results.adjacentMatchSlots)
        {
          neighborsOfAffected.Add(neighborSlot);
        }
      }

      foreach (TileSlot affectedSlot in matchedTiles.TileSlots)
      {
        // A neighbor is flagged only if it was not already collected and is not itself being
        // removed. The removed tile must be able to affect it, and it must accept adjacent-match
        // damage.
        for (int i = 0; i < affectedSlot.Neighbors.Count; i++)
        {
          // Every entry in Neighbors must be a TileSlot, or this cast throws.
          TileSlot checkSlot = (TileSlot)affectedSlot.Neighbors[i];
          if (neighborsOfAffected.Contains(checkSlot)) //it's a neighbor of one of the tiles being removed
          {
            continue;
          }
          
          if (matchedTiles.TileSlots.Contains(checkSlot)) //it's one of the tiles being removed
          {
            continue;
          }

          if (!affectedSlot.AffectsAdjacentMatch(checkSlot)) //affected tiles can't affect the check slot
          {
            continue;
          }

          if (checkSlot.AffectedByAdjacentMatch()) //check for adjacent match can affect the check tiles (for example, if it's a breakable)
          {
            matchedTiles.adjacentMatchSlots.Add(checkSlot);
          }
        }
      }

      return matchedTiles;
    }
  }
}
