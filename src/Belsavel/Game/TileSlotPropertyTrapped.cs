/*
 * A trap on a tile slot whose message count (1 to 3) drives its material. Each accepted match
 * lowers the count immediately, and ShouldBeRemoved reports true once it reaches zero. The visual
 * and sound feedback is deferred by a coroutine that waits for the match's removal delay. While
 * present, the trap stops its tile from falling, swapping or reshuffling. It also ignores adjacent
 * matches and declines every listed targeting effect, but it is prioritized for fireworks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Puzzle;
using Belsavel.Audio;
using System;

namespace Belsavel.Game
{
	public class TileSlotPropertyTrapped : TileSlotProperty
	{
		public TileSlotPropertyTrappedMessage message;
		private MeshRenderer _renderer;
		private MeshRenderer _bgRenderer;

		public static string IngredientImage()
		{
			return "trapped_ingredient.png";
		}
				
		public TileSlotPropertyTrapped()
		{
		}

		/// <summary>
		/// Resolved lazily: child renderers named BackgroundQuad go to _bgRenderer, and
		/// ForegroundQuad or any other name goes to _renderer. Later matches overwrite earlier
		/// ones. Sorting layers are set once found. If nothing is found, the search repeats on the
		/// next access.
		/// </summary>
		private MeshRenderer Renderer
		{
			get
			{
				if( _renderer == null && gameObject != null )
				{
					MeshRenderer[] meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
					foreach(MeshRenderer renderer in meshRenderers)
					{
						if(renderer.name == "ForegroundQuad")
						{
							_renderer = renderer;
						}
						else if(renderer.name == "BackgroundQuad")
						{
							_bgRenderer = renderer;
						}
						else
						{
							_renderer = renderer;
						}
					}
					if(_renderer != null)
					{
						_renderer.sortingLayerName = "Trapped";
					}
					if(_bgRenderer != null)
					{
						_bgRenderer.sortingLayerName = "TrappedBackground";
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
		
		public override TileSlotPropertyType PropertyType {
			get {
				return TileSlotPropertyType.Trapped;
			}
		}

		public override void SetupWithMessage (ProtobufMessage msg)
		{
			message = new TileSlotPropertyTrappedMessage((TileSlotPropertyTrappedMessage)msg);
		}
		
		public override ProtobufMessage MessageCopy ()
		{
			return new TileSlotPropertyTrappedMessage( message );
		}
		
		/// <summary>
		/// Wall blocking is checked first, and a spent trap (count 0) is not hit again. A
		/// tile-remover bonus forces the count to 1 before decrementing, clearing the trap in one
		/// hit: count 3 becomes 1, then 0, so ShouldBeRemoved turns true. That path also skips the
		/// material change and particles.
		/// </summary>
		public override bool UpdateWithMatch (TileSlot slot, MatchedTiles match)
		{
			if( BlockedByWall( slot, match.activatingSpecial ) )
				return false;

			if( message.count == 0 )
				return false;

			bool shouldUpdateMaterial = true;
			bool shouldPlayParticle = true;

			if( match.activatingSpecial != null 
			   && match.activatingSpecial.bonusType == BonusType.BonusTypeTileRemover )
			{
				// Manually setting to 1 to catch more than a match-one tile hit
				message.count = 1;
				shouldPlayParticle = false;
				shouldUpdateMaterial = false;
			}

			DecrementCount(slot, match.RemovalDelay, shouldUpdateMaterial, shouldPlayParticle);

			return true;
		}
		
		public override bool ShouldBeRemoved ()
		{
			return message.count == 0;
		}

		public override void DestroyGameObject (bool isRecipe)
		{
			UnityEngine.Object.Destroy (gameObject);
            // Destroying the trap reports a removal score, separate from the damage score sent by
            // DecrementCount.
            ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyRemoval);
		}

		public override bool TileAffectsAdjacentMatch (TileSlot adjacentMatchSlot)
		{
			return false;
		}
		
		public override bool TileAffectedByAdjacentMatch ()
		{
			return false;
		}

		public override bool TileAffectedBySpecialSwapType (SpecialSwapType swapType)
		{
			return true;
		}

		public override bool TileAffectedBySpecialTileType (SpecialTileType specialTileType)
		{
			return true;
		}

		public override bool TileCanBeUpdatedWithMatch (TileSlot slot, MatchedTiles match)
		{
			return false;
		}

		public override bool TileCanFall (Tile tile)
		{
			return false;
		}
		
		public override bool TilesCanBeSwapped (Tile tile, Tile otherTile)
		{
			return false;
		}

		public override bool CanMatch ()
		{                
			return true;
		}

		public override bool TileReshufflable ()
		{
			return false;
		}

		public override void PlayRemovalParticles (GameObject parent)
		{
			PrefabLoader.InstantiateOnObject(parent, AssetRegistry.Instance.GetAssetName("GOOP_TRAPPED"), null);
		}		

		public override bool CanBeTargetedByBoss ()
		{
			return false;
		}

		public override bool TileTriggeredByEndGameBonus ()
		{
			return false;
		}

		public override bool CanBeTargetedByPinata ()
		{
			return false;
		}

		public override bool CanBeTargetedByBurrow ()
		{
			return false;
		}

		public override bool CanBeTargetedBySplitter ()
		{
			return false;
		}

		public override bool CanBeTargetedBySpreadable ()
		{
			return false;
		}

		public override bool PrioritizedForFirework ()
		{
			return true;
		}

		/// <summary>
		/// Cycles the count 1 to 2 to 3, then back to 1. A count of 0 becomes 1.
		/// </summary>
		public void IncrementCount()
		{
			message.count += 1;
			if( message.count > 3 )
			{
				message.count = 1;
			}
			UpdateMaterialForCount();
		}

		/// <summary>
		/// The damage score fires only while the count stays above zero; reaching zero leaves
		/// scoring to DestroyGameObject. The coroutine runs on the slot, so Unity ties it to the
		/// slot's lifetime rather than this component's.
		/// </summary>
		public void DecrementCount( TileSlot slot, float delay, bool shouldUpdateMaterial = true, bool shouldPlayParticle = true )
		{
			message.count -= 1;
			if( message.count > 0 )
			{
				ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyDamage);
			}
			slot.StartCoroutine(TriggerUpdateAfterDelay(delay, shouldUpdateMaterial, shouldPlayParticle));
		}

		private IEnumerator TriggerUpdateAfterDelay( float delay, bool shouldUpdateMaterial, bool shouldPlayParticle )
		{
			yield return new WaitForSeconds(delay);
			TriggerUpdate(shouldUpdateMaterial, shouldPlayParticle);
		}

		/// <summary>
		/// The hit sound plays even when both material and particles are skipped.
		/// </summary>
		private void TriggerUpdate( bool shouldUpdateMaterial, bool shouldPlayParticle )
		{
			if( shouldUpdateMaterial )
			{
				UpdateMaterialForCount();
			}
			if( shouldPlayParticle )
			{
				PlayRemovalParticles(gameObject);
			}

			AudioController.Instance.PlaySFXNoOverlap("sfx_trapped_hit.wav", 10);
		}

		/// <summary>
		/// Only counts 1, 2 and 3 have materials. Any other count leaves the current material
		/// unchanged.
		/// </summary>
		public void UpdateMaterialForCount()
		{
			if( Renderer == null )
			{
				return;
			}

			switch( message.count )
			{
			case 1:
				MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, "trapped1_material", Renderer);
				break;
			case 2:
				MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, "trapped2_material", Renderer);
				break;
			case 3:
				MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, "trapped3_material", Renderer);
				break;
			}
		}
	}
}
