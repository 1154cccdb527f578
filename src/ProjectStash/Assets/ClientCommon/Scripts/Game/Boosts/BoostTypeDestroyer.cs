/*
 * Applies a click-and-select boost to a chosen tile slot. It gathers that slot and every board
 * slot whose tile has the same color into one match. Slots are skipped when their primary property
 * is breakable or pinata, or when the type-destroyer special affects none of their properties.
 * Each gathered slot gets a swap animation, and neighbors that react to adjacent matches are
 * added. The match goes to the game controller, then one boost is spent, a score update fires and
 * a sound plays.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belsavel.Game.Boosts {
	public class BoostTypeDestroyer : IBoost {

		private AppItemMessage _item;	
		
		public BoostTypeDestroyer(){
		}

		public AppItemMessage Item{
			get{
				return _item;
			}
			set{
				_item = value;
			}
		}
		
		public string BoostIconName(){
			return "boost_rainbow.png";
		}

		public UseMethod GetUseMethod(){
			return UseMethod.UseMethodClickAndSelectToUse;
		}

		public bool AttemptToUse(TileSlot slot = null, AppBoardController boardController = null){
			// The quantity check comes first, so a player without this boost gets false and
			// nothing changes.
			if(BoostController.Instance.QuantityOfBoost(this) <= 0){
				return false;
			}

			// The chosen slot must be one the type-destroyer bonus can affect; otherwise the boost
			// is not spent.
			if(!slot.AffectedByBoost(BonusType.BonusTypeTypeDestroyer)){
				return false;
			}

			// The chosen slot itself is the first entry of the match.
			MatchedTiles matchedTiles = MatchedTiles.Registry.Fetch();
			matchedTiles.TileSlots.Add(slot);

			Belsavel.Puzzle.SlotWithTileEnumerator<TileSlot> slotEnumerator = boardController.Board.SlotWithTileEnumerator<TileSlot>();
			Tile tileObject;
			AffectedProperties properties;
			BoardAnimationSpecialSwapTypeDestroyer typeDestroyerSwap;
			while(slotEnumerator.MoveNext()){
				tileObject = slotEnumerator.Current.TileObject;
				if(tileObject.TileColor == slot.TileObject.TileColor){
					switch(tileObject.PrimaryProperty.PropertyType()){
						case 
							TilePrimaryPropertyType.Breakable:
						case 
							TilePrimaryPropertyType.Pinata:
							continue;
					}
					
					properties = slotEnumerator.Current.PropertiesAffectedBySpecialTileType(SpecialTileType.TypeDestroyer);
					if(properties.Empty()){
						continue;
					}
	
					matchedTiles.TileSlots.Add(slotEnumerator.Current);
					
					// Each animation runs from the chosen slot's position to the matched slot.
					typeDestroyerSwap = BoardAnimationSpecialSwapTypeDestroyer.MakeObject(slot.transform.position, slotEnumerator.Current, SpecialTileType.None);
	
					boardController.levelState.boardAnimations.Add(typeDestroyerSwap);
				}
			}
			
			
			
			// The removal delay equals the swap animation length, so tiles are removed once the
			// animations have played.
			matchedTiles.activatingSpecial = new SpecialTileActivation{
				removalDelay = BoardAnimationSpecialSwapTypeDestroyer.animationDuration,
				origin = slot
			};
			
			// These are adjacent-match slots that regular matches found for the gathered slots
			// already claim, so they are not added a second time below.
			HashSet<TileSlot> otherMatchedTileSlots = new HashSet<TileSlot>();
			
			MatchedTiles otherMatchedTiles = MatchedTiles.Registry.Fetch();
			foreach(var slotToExpand in matchedTiles.TileSlots){
				boardController.Board.MatchFinder.FindMatchForTileSlot((TileSlot)slotToExpand, otherMatchedTiles);
				
				foreach(var otherSlot in otherMatchedTiles.adjacentMatchSlots){
					otherMatchedTileSlots.Add(otherSlot);
				}
			}
			
			// A neighbor joins adjacentMatchSlots only if no other match claims it, it is not
			// already in this match, the gathered slot affects it, and it accepts adjacent-match
			// effects.
			foreach(var originalSlot in matchedTiles.TileSlots){
				TileSlot originalTileSlot = (TileSlot)originalSlot;
				for(int i = 0; i < originalTileSlot.Neighbors.Count; i++){
					TileSlot neighborSlot = (TileSlot)originalTileSlot.Neighbors[i];
					if(otherMatchedTileSlots.Contains(neighborSlot)){
						continue;
					}

					if (matchedTiles.TileSlots.Contains(neighborSlot)) {
						continue;
					}
					
					if(!originalTileSlot.AffectsAdjacentMatch(neighborSlot)){
						continue;
					}
					
					if(neighborSlot.AffectedByAdjacentMatch()){
						matchedTiles.adjacentMatchSlots.Add(neighborSlot);
					}
				}
			}
			
			// The match is handed over before the boost is removed, so the board receives it even
			// if the boost count is refreshed straight away.
			Singleton<AppGameController>.Instance.AddMatchedTilesToBoardLevelState(matchedTiles);
			
			BoostController.Instance.RemoveSingleBoost(this);
			
			ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.Boost);
			Singleton<Belsavel.Audio.AudioController>.Instance.PlaySFX("sfx_boost_typedestroyer_activate.wav", 1f, 0f);

			return true;
		}
	}
}
