/*
 * Applies the swap of a cross blaster with a type destroyer. Both swapped slots are matched first.
 * Then every other tile of one colour on the board is matched and, unless it is itself a cross
 * blaster, gets an animation starting from the cross blaster centre. The colour and the centre
 * come from different swapped slots, chosen by which one holds the cross blaster. Finally the
 * level state's maximum damage per property is set to 1.
 */
using System;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Puzzle;
using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
    public class SpecialSwapCrossBlasterPlusTypeDestroyer : ISpecialSwap
    {
        public SpecialSwapCrossBlasterPlusTypeDestroyer()
        {
        }

        public SpecialSwapType Type()
        {
            return SpecialSwapType.CrossBlasterPlusTypeDestroyer;
        }
        
        public MatchedTiles Apply(AppBoardController boardController)
        {
            MatchedTiles matchedTiles = MatchedTiles.Registry.Fetch();
            matchedTiles.activatingSpecial = new SpecialTileActivation();
            matchedTiles.activatingSpecial.specialSwapType = Type();
            matchedTiles.TileSlots.Add( boardController.levelState.slot1Swapped );
            matchedTiles.TileSlots.Add( boardController.levelState.slot2Swapped );

            // Requires slot1's tile to carry a special primary property; its type decides which
            // slot supplies the centre and which the colour.
            var specialTile = boardController.levelState.slot1Swapped.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpecial>();
            
            Tile.Color color;
            Vector3 crossBlasterCenter;
            TileSlot colorTileSlot;
            // When slot1 holds the cross blaster, the colour is read from slot1 and the centre
            // from slot2's position. Otherwise the colour comes from slot2 and the centre from
            // slot1.
            if (specialTile.specialTile.Type == SpecialTileType.CrossBlaster)
            {
                crossBlasterCenter = boardController.levelState.slot2Swapped.transform.position;
                colorTileSlot = boardController.levelState.slot1Swapped;
            }
            else
            {
                crossBlasterCenter = boardController.levelState.slot1Swapped.transform.position;
                colorTileSlot = boardController.levelState.slot2Swapped;
            }
            color = colorTileSlot.TileObject.TileColor;

            var slotEnumerator = boardController.Board.SlotWithTileEnumerator<TileSlot>();
            while ( slotEnumerator.MoveNext() )
            {
                TileSlot slot = slotEnumerator.Current;

                // The slot that supplies the colour was already matched above, so it is skipped
                // here.
                if ( slot == colorTileSlot )
                {
                    continue;
                }

                if ( slot.TileObject.TileColor != color )
                {
                    continue;
                }

                // Breakable and pinata tiles of the target colour are left out entirely, neither
                // matched nor animated.
                if ( slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Breakable )
                {
                    continue;
                }

                if ( slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Pinata )
                {
                    continue;
                }

                AffectedProperties affectedProperties = slot.PropertiesAffectedBySpecialSwapType( Type() );

                if ( affectedProperties.Empty() )
                {
                    continue;
                }

                matchedTiles.TileSlots.Add( slot );
                matchedTiles.affectedProperties.Update( slot, affectedProperties );

                // Cross blasters of the colour are matched but get no animation.
                if (slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Special)
                {
                    var specialTarget = slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpecial>();

                    if (specialTarget.specialTile.Type == SpecialTileType.CrossBlaster)
                    {
                        continue;
                    }
                }

                // The animation carries CrossBlaster only when the slot's tile can be updated
                // after this match; otherwise it carries None.
                BoardAnimationSpecialSwapTypeDestroyer anim = BoardAnimationSpecialSwapTypeDestroyer.MakeObject( crossBlasterCenter, slot, slot.TileCanBeUpdatedAfterMatch(matchedTiles) ? SpecialTileType.CrossBlaster : SpecialTileType.None );
                boardController.levelState.boardAnimations.Add( anim );
            }
            // Set on the level state, not on the returned matches.
            boardController.levelState.maxDamagePerProperty = 1;
            return matchedTiles;
        }
    }
}
