using System;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
  public class SpecialSwapTwoTypeDestroyers: ISpecialSwap
  {
    public SpecialSwapTwoTypeDestroyers() 
    {
    }

    public SpecialSwapType Type()
    {
      return SpecialSwapType.TwoTypeDestroyers;
    }
    
    public MatchedTiles Apply(AppBoardController boardController)
    {
      var matchedTiles = MatchedTiles.Registry.Fetch();
      matchedTiles.activatingSpecial = new SpecialTileActivation();
      matchedTiles.activatingSpecial.specialSwapType = Type();

      //mark all columns and rows as affected
      //destroyers need to be confirmed that they can safely destroy this particular object 
      //and don't destroy anythin non-removable (for example stars, blockers, pinatas)
      for (int i = 0; i < 9; ++i)
      {
        // Only indexes 0 to 8 are marked; any row or column past 8 stays unmarked.
        matchedTiles.activatingSpecial.affectedColumns.Add(i);
        matchedTiles.activatingSpecial.affectedRows.Add(i);
      }

      //all tiles are checked if they can be destroyed
      var enumerator = boardController.Board.SlotEnumerator<TileSlot>();
      // There is no color filter here. Every slot is offered, and
      // PropertiesAffectedBySpecialSwapType alone decides what is hit.
      while (enumerator.MoveNext())
      {
        var tileSlot = enumerator.Current;
        var properties = tileSlot.PropertiesAffectedBySpecialSwapType(Type());
        if (properties.Empty())
        {
          continue; //nothing in this tile is affected
        }

        matchedTiles.TileSlots.Add(tileSlot);
        
        //add data for the match so it will be removed/broken
        matchedTiles.affectedProperties.Update(tileSlot, properties);
      }
     
      TileSlot tileSlot1 = boardController.levelState.slot1Swapped;
      TileSlot tileSlot2 = boardController.levelState.slot2Swapped;

      //first remove the special view of the two type destroyers
      TilePrimaryPropertySpecial primaryPropertySpecial1 = tileSlot1.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpecial>();
      // Both destroyer views are hidden at once; the animation below then handles the two slots.
      primaryPropertySpecial1.SetGameObjectActive(false);
      TilePrimaryPropertySpecial primaryPropertySpecial2 = tileSlot2.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpecial>();
      primaryPropertySpecial2.SetGameObjectActive(false);
      
      //special boardAnimation to handle the removal of the two destroyers
      var boardAnimation = BoardAnimationSpecialSwapTwoTypeDestroyers.MakeObject(tileSlot1,tileSlot2);
      boardController.levelState.boardAnimations.Add(boardAnimation);
      // Each property may take two points of damage here, against one in the single destroyer
      // combos.
      boardController.levelState.maxDamagePerProperty = 2;
      
      return matchedTiles;
    }
    
  }
}
