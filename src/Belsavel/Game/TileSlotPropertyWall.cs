/*
 * A wall on the right or top edge of a tile slot, whose orientation comes from message.type. A
 * non-permanent wall is damaged by matches that reach across its edge, or by specials covering its
 * row or column. Its count drives the material, and ShouldBeRemoved reports true at zero. Damage
 * lowers the count at once, while fragments, the material refresh and the sound wait for the
 * match's removal delay in a coroutine on this component. The wall also decides whether two tiles
 * may swap across its edge. Permanent walls ignore damage and count changes entirely.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Puzzle;
using Belsavel.Audio;

namespace Belsavel.Game
{
	public class TileSlotPropertyWall : TileSlotProperty
	{
		public TileSlotPropertyWallMessage message;
		private MeshRenderer _renderer;
	
		public static string IngredientImage()
		{
			return "wall_ui.png";
		}
		
		public TileSlotPropertyWall()
		{
		}

		private MeshRenderer Renderer
		{
			get
			{
				if( _renderer == null && gameObject != null )
				{
					// The first child mesh renderer found is used and moved to the Wall sorting
					// layer.
					_renderer = gameObject.GetComponentInChildren<MeshRenderer>();
					if( _renderer != null )
					{
						_renderer.sortingLayerName = "Wall";
					}
				}
				return _renderer;
			}
		}

		public override RecipeAmountMessage RecipeAmountMessage {
			get {
				return message.RecipeAmountMessage;
			}
		}

		public override List<TileSlotPropertyType> BlockedTileSlotPropertyTypes {
			get {
				return null;
			}
		}
		
		/// <summary>
		/// Returns WallRight or WallTop as stored in the message, not a fixed type.
		/// </summary>
		public override TileSlotPropertyType PropertyType {
			get {
				return message.type;
			}
		}

		public override void SetupWithMessage (ProtobufMessage msg)
		{
			message = new TileSlotPropertyWallMessage((TileSlotPropertyWallMessage)msg);
		}
		
		public override ProtobufMessage MessageCopy ()
		{
			return new TileSlotPropertyWallMessage( message );
		}
		
		/// <summary>
		/// With no special, a match counts only if another matched slot sits at X+1 for a right
		/// wall or Y-1 for a top wall, whatever its other coordinate. For example, a right wall at
		/// (2,4) is hit by a match containing (3,4). With a special, a right wall needs the slot's
		/// row in affectedRows, and a top wall needs its column in affectedColumns.
		/// </summary>
		public override bool UpdateWithMatch (TileSlot slot, MatchedTiles match)
		{
			if( message.permanent )
				return false;

			if( message.count == 0 ) {
				return false;
			}

			if (match.activatingSpecial == null) {
				bool shouldUpdate = false;
				foreach( TileSlot tileSlot in match.TileSlots ) {
					if( tileSlot == slot ) {
						continue;
					}

					if( message.type == TileSlotPropertyType.WallRight && tileSlot.X == slot.X + 1 ) {
						shouldUpdate = true;
						break;
					} else if( message.type == TileSlotPropertyType.WallTop && tileSlot.Y == slot.Y - 1 ) {
						shouldUpdate = true;
						break;
					}
				}

				if( !shouldUpdate ) {
					return false;
				}
			} else {
				if( message.type == TileSlotPropertyType.WallRight && !match.activatingSpecial.affectedRows.Contains(slot.Y) )
					return false;

				if( message.type == TileSlotPropertyType.WallTop && !match.activatingSpecial.affectedColumns.Contains(slot.X) )
					return false;
			}
			DecrementCount( match.RemovalDelay );
			
			return true;
		}
		
		/// <summary>
		/// Permanent walls are never removed, whatever their count.
		/// </summary>
		public override bool ShouldBeRemoved ()
		{
			if( message.permanent )
				return false;

			return message.count == 0;
		}

		public override void DestroyGameObject (bool isRecipe)
		{
			UnityEngine.Object.Destroy (gameObject);
            ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyRemoval);
		}

		public override bool TileAffectsAdjacentMatch (TileSlot adjacentMatchSlot)
		{
			return true;
		}
		
		public override bool TileAffectedByAdjacentMatch ()
		{
			return true;
		}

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
			if( BlockedByWall( slot, match.activatingSpecial ) )
				return false;

			return true;
		}

		public override bool TileCanFall (Tile tile)
		{
			return true;
		}
		
		/// <summary>
		/// For a right wall, a swap is refused only within one row when tile.SlotX is not greater
		/// than otherTile.SlotX. For example, tile (2,5) with other (3,5) is refused, while the
		/// reverse is allowed. For a top wall, it is refused within one column when tile.SlotY is
		/// not less than otherTile.SlotY.
		/// </summary>
		public override bool TilesCanBeSwapped (Tile tile, Tile otherTile)
		{
			if( message.type == TileSlotPropertyType.WallRight )
			{
				if( tile.SlotY != otherTile.SlotY )
					return true;
				
				if ( tile.SlotX > otherTile.SlotX)
					return true;
			}
			else if( message.type == TileSlotPropertyType.WallTop )
			{
				if( tile.SlotX != otherTile.SlotX )
					return true;
				
				if ( tile.SlotY < otherTile.SlotY)
					return true;
			}
			
			return false;
		}

		public override bool CanMatch ()
		{             
			return true;
		}

		public override bool TileReshufflable ()
		{
			return true;
		}

		/// <summary>
		/// The fragment prefab follows the orientation: vertical for right walls, horizontal for
		/// top walls.
		/// </summary>
		public override void PlayRemovalParticles (GameObject parent)
		{
			if( message.type == TileSlotPropertyType.WallRight )
			{
				PrefabLoader.InstantiateOnObject(parent, "wall_frag_v", null);
			}
			else
			{
				PrefabLoader.InstantiateOnObject(parent, "wall_frag_h", null);
			}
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

		/// <summary>
		/// Cycles a non-permanent count between 1 and 2; counts of 2 or more reset to 1.
		/// </summary>
		public void IncrementCount()
		{
			if( message.permanent )
				return;

			message.count += 1;
			if( message.count > 2 )
			{
				message.count = 1;
			}
			UpdateMaterialForCount();
		}
		
		/// <summary>
		/// The damage score is checked before decrementing, so a hit taking the count from 1 to 0
		/// still reports damage.
		/// </summary>
		private void DecrementCount( float delay )
		{
			if( message.permanent )
				return;

			if( message.count > 0 )
			{
				ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyDamage);
			}
			message.count -= 1;

			StartCoroutine(BreakWallWithDelay(delay));
		}

		/// <summary>
		/// After the delay, it spawns the first-hit fragments for the orientation, refreshes the
		/// material and plays the wall hit sound.
		/// </summary>
		private IEnumerator BreakWallWithDelay(float delay)
		{
			yield return new WaitForSeconds(delay);

			if( message.type == TileSlotPropertyType.WallRight )
			{
				PrefabLoader.InstantiateOnObject(gameObject, "wall_frag_v_1st", null);
			}
			else
			{
				PrefabLoader.InstantiateOnObject(gameObject, "wall_frag_h_1st", null);
			}

			UpdateMaterialForCount();

			AudioController.Instance.PlaySFXNoOverlap("sfx_wall_hit.wav", 10);
		}

		/// <summary>
		/// Permanent walls always use their permanent material. Otherwise count 0 hides the
		/// renderer, count 1 loads the _1 material and any other count loads the _2 material.
		/// </summary>
		public void UpdateMaterialForCount()
		{
			if( Renderer == null )
			{
				return;
			}

			if( message.type == TileSlotPropertyType.WallTop )
			{
				if( message.permanent )
				{
					MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, "wall_top_permanent_material", Renderer);
				}
				else
				{
					switch( message.count )
					{
					case 0:
						Renderer.enabled = false;
						break;
					case 1:
						MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, "wall_top_1_material", Renderer);
						break;
					default:
						MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, "wall_top_2_material", Renderer);
						break;
					}
				}
			}
			else
			{
				if( message.permanent )
				{
					MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, "wall_right_permanent_material", Renderer);
				}
				else
				{
					switch( message.count )
					{
					case 0:
						Renderer.enabled = false;
						break;
					case 1:
						MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, "wall_right_1_material", Renderer);
						break;
					default:
						MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, "wall_right_2_material", Renderer);
						break;
					}
				}
			}
		}
	}
}
