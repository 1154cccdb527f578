/*
 * Implements the row blaster, which clears the row of the slot it sits in. Apply records the
 * origin, row and color in a new match and lets the board controller collect that row's slots and
 * queue their animations. It keeps only the slots this special type can affect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


using Belsavel.Core;
using Belsavel.Puzzle;
using Belsavel.StormLib;
using Belsavel.Audio;


namespace Belsavel.Game {
#region ---------------------- SpecialTileRowBlaster ----------------------
public class SpecialTileRowBlaster : SpecialTile
{
	static SpecialTileType _Type { get { return SpecialTileType.RowBlaster; } }
	static List<MatchPattern> _patterns = null;
	/// <summary>
	/// Offsets (0,-1), (0,1) and (0,2) together with the origin form a straight line of four.
	/// </summary>
	public static List<MatchPattern> Patterns {
		get {
			if (_patterns == null) {
				_patterns = new List<MatchPattern>();
				var p = new MatchPattern(_Type);
				p.offsets.Add(new Vector2(0, -1));
				p.offsets.Add(new Vector2(0, 1));
				p.offsets.Add(new Vector2(0, 2));
				_patterns.Add(p);
			}
			
			return _patterns;
		}
	}
	
	public override SpecialTileType Type { get {
		return SpecialTileRowBlaster._Type;
	} }
	public override bool AffectedBySpecialTile(SpecialTileType otherSpecialTileType) { return true; }
	public override bool AutoActivate() { return false; }

	public override void Apply(TileSlot slot, AppBoardController boardController, SpecialTileActivation activatingSpecial) {
		var matchedTiles = MatchedTiles.Registry.Fetch();
		matchedTiles.activatingSpecial = new SpecialTileActivation();
		matchedTiles.activatingSpecial.origin = slot;
		matchedTiles.activatingSpecial.affectedRows.Add(slot.Y);
		matchedTiles.activatingSpecial.tileColor = slot.TileObject.TileColor;
		matchedTiles.activatingSpecial.specialTileType = SpecialTileType.RowBlaster;
		
		// Set before the row is collected, because the controller receives
		// matchedTiles.RemovalDelay for its animations.
		matchedTiles.SetRemovalDelay(slot, activatingSpecial);
		
		var slotsToAdd = new List<ITileSlot>();
		boardController.AddRowSlotAnimationsForBlaster(slot.X, slot.Y, slotsToAdd, true, matchedTiles.RemovalDelay);

		// The foreach casts each ITileSlot to TileSlot, so every entry the controller adds must be
		// one.
		foreach (TileSlot tileSlot in slotsToAdd) {
			var props = tileSlot.PropertiesAffectedBySpecialTileType(this.Type);			
			if (props.Empty()) {
				continue;
			}
			
			matchedTiles.TileSlots.Add(tileSlot);
			matchedTiles.affectedProperties.Update(tileSlot, props);
		}

		// A match is queued only if some slot in the row was affected.
		if (matchedTiles.TileSlots.Count > 0) {
			boardController.levelState.matchedTiles.Add(matchedTiles);
		}
	}
}
#endregion

}
