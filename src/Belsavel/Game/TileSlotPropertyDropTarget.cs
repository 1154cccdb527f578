/*
 * A stateless tile slot property built by TileSlotPropertyFactory with the drop_target prefab. It
 * keeps no message: setup ignores its argument and MessageCopy returns null. Matches never change
 * it, and it never asks to be removed. Almost every rule is permissive: matching, swapping,
 * reshuffling, end-game bonuses and every listed targeting effect are allowed. The exceptions are
 * that type-destroyer specials don't affect it and that a tile with a drop-ingredient property
 * can't fall.
 */
using System.Collections.Generic;
using Belsavel.Audio;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Puzzle;
using UnityEngine;

namespace Belsavel.Game
{
	public class TileSlotPropertyDropTarget : TileSlotProperty
	{
		public TileSlotPropertyDropTarget()
		{
		}

		public override RecipeAmountMessage RecipeAmountMessage {
			get {
				return null;
			}
		}

		public override List<TileSlotPropertyType> BlockedTileSlotPropertyTypes {
			get {
				return null;
			}
		}

		public override TileSlotPropertyType PropertyType {
			get {
				return TileSlotPropertyType.DropTarget;
			}
		}


		public override void SetupWithMessage (ProtobufMessage msg)
		{
		}
		
		/// <summary>
		/// Returns null because this property has no message state to save.
		/// </summary>
		public override ProtobufMessage MessageCopy ()
		{
			return null;
		}
		
		/// <summary>
		/// Returns false, meaning a match never changes this property.
		/// </summary>
		public override bool UpdateWithMatch (TileSlot slot, MatchedTiles match)
		{
			return false;
		}
		
		/// <summary>
		/// Returns false, so the property stays until DestroyGameObject is called by other code.
		/// </summary>
		public override bool ShouldBeRemoved ()
		{
			return false;
		}

		/// <summary>
		/// Unlike trapped and wall properties, destroying it triggers no score update.
		/// </summary>
		public override void DestroyGameObject (bool isRecipe)
		{
			UnityEngine.Object.Destroy (gameObject);
		}

		public override bool TileAffectsAdjacentMatch (TileSlot adjacentMatchSlot)
		{
			return true;
		}
		
		public override bool TileAffectedByAdjacentMatch ()
		{
			return true;
		}

		/// <summary>
		/// Type-destroyer swaps leave it unaffected; every other swap type affects it.
		/// </summary>
		public override bool TileAffectedBySpecialSwapType (SpecialSwapType swapType)
		{
			if( swapType == SpecialSwapType.TypeDestroyer )
				return false;
			return true;
		}

		public override bool TileAffectedBySpecialTileType (SpecialTileType specialTileType)
		{
			if( specialTileType == SpecialTileType.TypeDestroyer )
				return false;
			return true;
		}

		public override bool TileCanBeUpdatedWithMatch (TileSlot slot, MatchedTiles match)
		{
			return true;
		}

		/// <summary>
		/// Returns false only for a tile with a drop-ingredient property; every other tile may
		/// fall.
		/// </summary>
		public override bool TileCanFall (Tile tile)
		{
			if( tile.HasDropIngredientPropertyType() )
				return false;
			return true;
		}
		
		public override bool TilesCanBeSwapped (Tile tile, Tile otherTile)
		{
			return true;
		}

		public override bool CanMatch ()
		{                
			return true;
		}

		public override bool TileReshufflable ()
		{
			return true;
		}

		public override void PlayRemovalParticles (GameObject parent)
		{
		}

		public override bool CanBeTargetedByBoss ()
		{
			return true;
		}

		public override bool TileTriggeredByEndGameBonus ()
		{
			return true;
		}

		public override bool CanBeTargetedByPinata ()
		{
			return true;
		}

		public override bool CanBeTargetedByBurrow ()
		{
			return true;
		}

		public override bool CanBeTargetedBySplitter ()
		{
			return true;
		}

		public override bool CanBeTargetedBySpreadable ()
		{
			return true;
		}

		public override bool PrioritizedForFirework ()
		{
			return false;
		}
	}
}
