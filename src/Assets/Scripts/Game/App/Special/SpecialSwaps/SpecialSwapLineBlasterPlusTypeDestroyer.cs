/*
 * Resolves a swap between a type destroyer and a line blaster. It gathers both swapped slots and
 * then every other board tile that has the other swapped tile's color and contents this swap can
 * affect. For each such non-special tile it queues an animation from the destroyer's position,
 * which may turn that tile into a blaster of the other tile's kind. It then limits damage to one
 * per property and returns the pooled MatchedTiles to the caller.
 */
using System;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
  public class SpecialSwapLineBlasterPlusTypeDestroyer: ISpecialSwap
  {
    public SpecialSwapLineBlasterPlusTypeDestroyer() 
    {
    }

    public SpecialSwapType Type()
    { 
      return SpecialSwapType.LineBlasterPlusTypeDestroyer;
    }
    
    public MatchedTiles Apply(AppBoardController boardController)
    {
      var matchedTiles = MatchedTiles.Registry.Fetch();
      matchedTiles.activatingSpecial = new SpecialTileActivation();
      matchedTiles.activatingSpecial.specialSwapType = Type();
      matchedTiles.TileSlots.Add(boardController.levelState.slot1Swapped);
      matchedTiles.TileSlots.Add(boardController.levelState.slot2Swapped);
      
      TileSlot otherTileSlot;
      var slot1Special = boardController.levelState.slot1Swapped.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpecial>();
      var specialTilePosition = UnityEngine.Vector3.zero;
      // Whichever swapped tile is the type destroyer gives the animation start position. The other
      // swapped tile gives the color to hunt for and the blaster kind to spread.
      if (slot1Special.specialTile.Type == SpecialTileType.TypeDestroyer)
      {
        specialTilePosition = boardController.levelState.slot1Swapped.gameObject.transform.position;
        otherTileSlot = boardController.levelState.slot2Swapped;
      }
      else
      {
        specialTilePosition = boardController.levelState.slot2Swapped.gameObject.transform.position;
        otherTileSlot = boardController.levelState.slot1Swapped;
      }
      Tile.Color otherColor = otherTileSlot.TileObject.TileColor;

      var enumerator = boardController.Board.SlotWithTileEnumerator<TileSlot>();
      // This is read once, before the loop. If the other swapped tile is a row blaster, every
      // converted tile gets a row-blaster animation.
      var blasterType = otherTileSlot.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpecial>().specialTile.Type;
      while (enumerator.MoveNext())
      {
        var tileSlot = enumerator.Current;
        // The other swapped slot was already added with the first two TileSlots.Add calls, so it
        // is skipped here.
        if (tileSlot == otherTileSlot)
        {
          continue; //we are already handling that tile
        }
          
        if (tileSlot.TileObject.TileColor != otherColor)
        {
          continue;
        }
        var primaryPropertyType = tileSlot.TileObject.PrimaryProperty.PropertyType();
        // Breakable and Pinata tiles of the matching color are never collected or animated.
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
        // Special tiles are still collected for removal, but they get no conversion animation.
        if (tileSlot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Special)
        {
          continue;
        }

        var specialTileStartPosition = specialTilePosition;
        var affectedTileSlot = tileSlot;
        // A tile becomes a blaster only if TileCanBeUpdatedAfterMatch allows it for this match.
        // Otherwise the animation is given None and converts nothing.
        var newTileType = tileSlot.TileCanBeUpdatedAfterMatch(matchedTiles) ? blasterType : SpecialTileType.None;
        var boardAnimation = BoardAnimationSpecialSwapTypeDestroyer.MakeObject(specialTileStartPosition, affectedTileSlot, newTileType);
        boardController.levelState.boardAnimations.Add(boardAnimation);
      }
      // This is set after the loop, so it applies to every tile collected above.
      boardController.levelState.maxDamagePerProperty = 1;
      return matchedTiles;
    }

  }
}
