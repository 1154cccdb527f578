/*
 * Implements the type destroyer, which removes every tile of one color. If the activating special
 * supplies a color, that color is used; otherwise the board's eligible tiles are grouped by color
 * and one group is picked at random. The match then gains adjacent tiles from the board, a removal
 * delay long enough for the beam animation, a sound, and one animation per matched slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


using Belsavel.Core;
using Belsavel.Puzzle;
using Belsavel.StormLib;
using Belsavel.Audio;


namespace Belsavel.Game {
#region ---------------------- SpecialTileTypeDestroyer ----------------------
public class SpecialTileTypeDestroyer : SpecialTile
{
	static SpecialTileType _Type { get { return SpecialTileType.TypeDestroyer; } }
	static List<MatchPattern> _patterns = null;
	/// <summary>
	/// Two lines of five, one vertical and one horizontal, with the origin in the middle.
	/// </summary>
	public static List<MatchPattern> Patterns {
		get {
			if (_patterns == null) {
				_patterns = new List<MatchPattern>();
				var p = new MatchPattern(_Type);
				p.offsets.Add(new Vector2(0, -2));
				p.offsets.Add(new Vector2(0, -1));
				p.offsets.Add(new Vector2(0, 1));
				p.offsets.Add(new Vector2(0, 2));
				_patterns.Add(p);
				
				p = new MatchPattern(_Type);
				p.offsets.Add(new Vector2(-2, 0));
				p.offsets.Add(new Vector2(-1, 0));
				p.offsets.Add(new Vector2(1, 0));
				p.offsets.Add(new Vector2(2, 0));
				_patterns.Add(p);
			}
			
			return _patterns;
		}
	}
	
	public override SpecialTileType Type { get {
		return SpecialTileTypeDestroyer._Type;
	} }
	public override bool AffectedBySpecialTile(SpecialTileType otherSpecialTileType) { return true; }
	public override bool AutoActivate() { return false; }

	public override void Apply (TileSlot slot, AppBoardController boardController, SpecialTileActivation activatingSpecial)
	{
		// When applied as part of a swap of two type destroyers, this does nothing.
		if (activatingSpecial != null && activatingSpecial.specialSwapType == SpecialSwapType.TwoTypeDestroyers) {
			return;
		}
		
		
		var matchedTiles = MatchedTiles.Registry.Fetch();
		matchedTiles.activatingSpecial = new SpecialTileActivation();
		matchedTiles.activatingSpecial.specialTileType = SpecialTileType.TypeDestroyer;
		if (activatingSpecial != null) {
			matchedTiles.activatingSpecial.removalDelay = activatingSpecial.removalDelay;
		}

		

		var colorsToApply = new Dictionary<Tile.Color,List<TileSlot>>();
		bool activatingByColor = false;
		if (activatingSpecial != null) {
			// None means no color was supplied, so the random color pick below is used instead.
			activatingByColor = activatingSpecial.tileColor != Tile.Color.None;
		}
		
		var iter = boardController.Board.SlotWithTileEnumerator<TileSlot>();
		while (iter.MoveNext()) {
			var s = iter.Current;
			AffectedProperties props = s.PropertiesAffectedBySpecialTileType(this.Type);
			if (props.Empty()) {
				continue;
			}
			
			// Breakable tiles are never taken, in either mode.
			switch (s.TileObject.PrimaryProperty.PropertyType())
			{
				case TilePrimaryPropertyType.Breakable:
					continue;
			}
			
			if (activatingByColor) {
				if (s.TileObject.TileColor == activatingSpecial.tileColor) {
					matchedTiles.TileSlots.Add(s);
					matchedTiles.affectedProperties.Add(s, props);
				}
			} else {
				var color = s.TileObject.TileColor;
				List<TileSlot> slots;
				colorsToApply.TryGetValue(color, out slots);
				if (slots == null) {
					slots = new List<TileSlot>();
					colorsToApply.Add(color, slots);
				}
				slots.Add(s);

			}
		}
		
		if (!activatingByColor) {
			// Random.Range with int arguments excludes the maximum, so each color present has an
			// equal chance: with three colors it returns 0, 1 or 2.
			var colorTiles = colorsToApply.Keys.ElementAt(UnityEngine.Random.Range(0,colorsToApply.Keys.Count));
			var slotsToAdd = colorsToApply[colorTiles];
			foreach (TileSlot tileSlot in slotsToAdd) {
				var props = tileSlot.PropertiesAffectedBySpecialTileType(this.Type);
				matchedTiles.TileSlots.Add(tileSlot);
				matchedTiles.affectedProperties.Update(tileSlot, props);
			}
		}

		if (matchedTiles.TileSlots.Count > 0) {
			var board = (AppPuzzleBoard)boardController.Board;
			
			// Runs before the animation loop, so any adjacent slots it adds also get an animation.
			board.AddAdjacentTilesToMatch(matchedTiles);

			// remove them on a delay
			matchedTiles.activatingSpecial.removalDelay += BoardAnimationSpecialSwapTypeDestroyer.animationDuration;


			// By this point the removal delay has been extended by the beam animation's duration,
			// so tiles remain until the beam finishes.
			Singleton<AudioController>.Instance.PlaySFX("sfx_typedestroyer_activate.wav");	
			boardController.levelState.matchedTiles.Add(matchedTiles);
			
			
			foreach (TileSlot tileSlot in matchedTiles.TileSlots) {
				var activateAnimation = BoardAnimationSpecialSwapTypeDestroyer.MakeObject(slot.transform.position, tileSlot, SpecialTileType.None);
				boardController.levelState.boardAnimations.Add(activateAnimation);
			}
		}
	}
}
#endregion

}
