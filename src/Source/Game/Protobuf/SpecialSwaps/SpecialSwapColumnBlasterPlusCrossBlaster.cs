/*
 * Applies the swap of a column blaster with a cross blaster, centred on the second swapped slot.
 * It records an activation covering columns X-1, X and X+1 and row Y, spawns the blast effect
 * there, and queues blaster animations for that row and the three columns. A slot those animations
 * touch is kept in the returned MatchedTiles only if the swap type affects some property on it.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Puzzle;
using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
    public class SpecialSwapColumnBlasterPlusCrossBlaster : ISpecialSwap
    {
        public SpecialSwapColumnBlasterPlusCrossBlaster()
        {
        }

        public SpecialSwapType Type()
        {
            return SpecialSwapType.ColumnBlasterPlusCrossBlaster;
        }
        
        public MatchedTiles Apply(AppBoardController boardController)
        {
            TileSlot origSlot = boardController.levelState.slot2Swapped;
            // Fetched from the registry instead of constructed; the caller receives it filled in.
            MatchedTiles matchedTiles = MatchedTiles.Registry.Fetch();
            
            matchedTiles.activatingSpecial = new SpecialTileActivation();
            matchedTiles.activatingSpecial.origin = origSlot;
            // For example, origin (4, 2) gives columns 3, 4 and 5 and row 2.
            matchedTiles.activatingSpecial.affectedColumns.Add( origSlot.X - 1 );
            matchedTiles.activatingSpecial.affectedColumns.Add( origSlot.X );
            matchedTiles.activatingSpecial.affectedColumns.Add( origSlot.X + 1 );
            matchedTiles.activatingSpecial.affectedRows.Add( origSlot.Y );
            matchedTiles.activatingSpecial.specialTileType = SpecialTileType.CrossBlaster;
            // Must come before the animation calls, which read RemovalDelay.
            matchedTiles.SetRemovalDelay(origSlot, null);

            PrefabLoader.InstantiateOnObject(origSlot.gameObject, AssetRegistry.Instance.GetAssetName("CROSS_BLASTER_LINE_BLASTER"), null);

            List<Belsavel.Puzzle.ITileSlot> affectedSlots = new List<Belsavel.Puzzle.ITileSlot>();
            // Each call appends the slots it animates to affectedSlots, which the loop below
            // filters.
            boardController.AddRowSlotAnimationsForBlaster(origSlot.X, origSlot.Y, affectedSlots, false, matchedTiles.RemovalDelay );
            boardController.AddColumnSlotAnimationsForBlaster(origSlot.X, origSlot.Y, affectedSlots, false, matchedTiles.RemovalDelay );
            boardController.AddColumnSlotAnimationsForBlaster(origSlot.X - 1, origSlot.Y, affectedSlots, false, matchedTiles.RemovalDelay );
            boardController.AddColumnSlotAnimationsForBlaster(origSlot.X + 1, origSlot.Y, affectedSlots, false, matchedTiles.RemovalDelay );
            
            // The foreach casts each ITileSlot entry to TileSlot, so any other implementation
            // throws InvalidCastException here.
            foreach ( TileSlot slot in affectedSlots ) 
            {
                AffectedProperties affectedProperties = slot.PropertiesAffectedBySpecialSwapType( Type() );
                
                // Slots the swap type leaves untouched are still animated but are not matched.
                if ( affectedProperties.Empty() ) 
                {
                    continue;
                }
                
                matchedTiles.TileSlots.Add( slot );
                matchedTiles.affectedProperties.Update( slot, affectedProperties );

            }

            return matchedTiles;
        }
    }
}
