/*
 * Defines the contract that every tile slot property implements: setup from and copying of its
 * message, how it responds to matches, whether the tile in the slot may fall, swap, match or be
 * reshuffled, and which effects may target it. BlockedByWall is the one shared piece of logic, and
 * subclasses call it to decide whether a blaster's line is stopped by a wall on the slot.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using UnityEngine;

namespace Belsavel.Game
{
// The base class to all tile slot properties. This interface allows the game
//  to interact with the actual implementation of a slot
public abstract class TileSlotProperty : MonoBehaviour
{
    // recipe stuff
    public abstract RecipeAmountMessage RecipeAmountMessage { get; }
    /// <summary>
    /// Slot property types that this property blocks; an implementation may return null instead of
    /// an empty list.
    /// </summary>
    public abstract List<TileSlotPropertyType> BlockedTileSlotPropertyTypes { get; }
    public abstract TileSlotPropertyType PropertyType { get; }

    public abstract void SetupWithMessage(ProtobufMessage msg);
    public abstract ProtobufMessage MessageCopy();

    public abstract bool UpdateWithMatch(TileSlot slot, MatchedTiles match);
    public abstract bool ShouldBeRemoved();
    public abstract void DestroyGameObject(bool isRecipe);
    public abstract bool TileAffectsAdjacentMatch(TileSlot adjacentMatchSlot);
    public abstract bool TileAffectedByAdjacentMatch();
    public abstract bool TileAffectedBySpecialSwapType(SpecialSwapType swapType);
    public abstract bool TileAffectedBySpecialTileType(SpecialTileType specialTileType);
    public abstract bool TileCanBeUpdatedWithMatch(TileSlot slot, MatchedTiles match);
    // this only checks if the tile can fall, nothing to do with the specific slot
    public abstract bool TileCanFall(Tile tile);
    public abstract bool TilesCanBeSwapped(Tile tile, Tile otherTile);
    public abstract bool CanMatch();
    public abstract bool TileReshufflable();
    public abstract void PlayRemovalParticles(GameObject parent);

    // targeting
    public abstract bool CanBeTargetedByBoss();
    public abstract bool TileTriggeredByEndGameBonus();
    public abstract bool CanBeTargetedByPinata();
    public abstract bool CanBeTargetedByBurrow();
    public abstract bool CanBeTargetedBySplitter();
    public abstract bool CanBeTargetedBySpreadable();
    public abstract bool PrioritizedForFirework();

    /// <summary>
    /// Returns true only when the activating special is a blaster whose line reaches the slot
    /// across a wall on that slot; with no activation it returns false.
    /// </summary>
    protected bool BlockedByWall(TileSlot slot, SpecialTileActivation activatingSpecial)
    {
        if(activatingSpecial == null) return false;

        // never blocked by the cross blaster bonus
        if(activatingSpecial.bonusType == BonusType.BonusTypeCrossBlaster) return false;

        switch(activatingSpecial.specialTileType)
        {
            case SpecialTileType.Firework:
            case SpecialTileType.TypeDestroyer:
                return false;
            case SpecialTileType.ColumnBlaster: // check for top walls
                // Only a top wall blocks, and only when the origin's Y is less than the slot's:
                // with origin Y=2, a slot at Y=5 with WallTop is blocked, but a slot at Y=1 is
                // not.
                return (activatingSpecial.origin.Y < slot.Y && slot.properties.ContainsKey(TileSlotPropertyType.WallTop));

            case SpecialTileType.RowBlaster:  // check for right walls
                // Only a right wall blocks, and only when the origin's X is greater than the
                // slot's: with origin X=6, a slot at X=3 with WallRight is blocked.
                return (activatingSpecial.origin.X > slot.X && slot.properties.ContainsKey(TileSlotPropertyType.WallRight));

            case SpecialTileType.CrossBlaster:
                // Blocked when either the column test or the row test above would block.
                return (activatingSpecial.origin.Y < slot.Y && slot.properties.ContainsKey(TileSlotPropertyType.WallTop)) ||
                       (activatingSpecial.origin.X > slot.X && slot.properties.ContainsKey(TileSlotPropertyType.WallRight));
        }
        // Any other special tile type, including ones not listed, passes through walls.
        return false;
    }
}
}
