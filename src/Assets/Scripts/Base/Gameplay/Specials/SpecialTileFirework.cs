/*
 * Implements the firework special, which strikes a limited number of other tiles chosen by
 * priority. Apply filters the board's tiled slots, skipping its own slot, slots already in a
 * pending match, and tiles that a type-specific rule excludes, then groups the rest by the
 * controller's firework priority. Targets are taken from the lowest priority value upward, at
 * random within a priority. They go into one new match with the firework's own slot, and each gets
 * a flight animation timed so that all land together.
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
#region ---------------------- SpecialTileFirework ----------------------
public class SpecialTileFirework : SpecialTile
{
	/// <summary>
	/// Number of other tiles hit; Apply stops once the match holds this many slots plus the
	/// firework's own.
	/// </summary>
	public int targetsCount = 1;
	
	static SpecialTileType _Type { get { return SpecialTileType.Firework; } }	
	static List<MatchPattern> _patterns = null;
	public static List<MatchPattern> Patterns {
		get {
			// Built on first access and cached, so every caller shares, and can change, the same
			// list.
			if (_patterns == null) {
				_patterns = new List<MatchPattern>();
				var p = new MatchPattern(_Type);
				// These three offsets and the origin cell are the four corners of a 2x2 square.
				p.offsets.Add(new Vector2(0, 1));
				p.offsets.Add(new Vector2(1, 1));
				p.offsets.Add(new Vector2(1, 0));
				_patterns.Add(p);				
			}
			
			return _patterns;
		}
	}
	
	public override SpecialTileType Type { get {
		return SpecialTileFirework._Type;
	} }
	public override bool AffectedBySpecialTile(SpecialTileType otherSpecialTileType) {
		switch (otherSpecialTileType)
		{
			case SpecialTileType.Firework:
			return true;
		}
		return false;
	}
	public override bool AutoActivate() { return true; }
	
	
	public override void Apply (TileSlot slot, AppBoardController boardController, SpecialTileActivation activatingSpecial)
	{
		var matchedTiles = MatchedTiles.Registry.Fetch();
		matchedTiles.activatingSpecial = new SpecialTileActivation();
		matchedTiles.activatingSpecial.specialTileType = SpecialTileType.Firework;
		matchedTiles.TileSlots.Add(slot);
		var matchedTileSlots = new HashSet<TileSlot>();
		foreach (var m in boardController.levelState.matchedTiles) {
			foreach (TileSlot s in m.TileSlots) {
				matchedTileSlots.Add(s);
			}
		}				


		var TilesByPriority = new Dictionary<int, List<TileSlot>>();
		var iter = boardController.Board.SlotWithTileEnumerator<TileSlot>();
		while (iter.MoveNext()) {
			var s = iter.Current;
			if (s == slot) {
				continue;
			}
			AffectedProperties props = s.PropertiesAffectedBySpecialTileType(this.Type);
			if (props.Empty()) {
				continue;
			}
			
			if (matchedTileSlots.Contains(s)) {
				continue;
			}
			
			// Breakable, Pinata, Splitter and Spreadable are always eligible and FireworkPad never
			// is. Chargeable, Special, Control and Burrow are skipped when fully charged, on a
			// glass slot, switched on or invincible. Any unlisted type stays eligible.
			switch (s.TileObject.PrimaryProperty.PropertyType())
			{
				case TilePrimaryPropertyType.Breakable:
				case TilePrimaryPropertyType.Pinata:
				case TilePrimaryPropertyType.Splitter:
				case TilePrimaryPropertyType.Spreadable:
					break;
				
				case TilePrimaryPropertyType.Chargeable: {
					var chargeable = s.TileObject.PrimaryPropertyForType<TilePrimaryPropertyChargeable>();
					if (chargeable.FullyCharged()) {
						continue;
					}
					break;
				}
				
				case TilePrimaryPropertyType.Special: {
					if (s.properties.ContainsKey(TileSlotPropertyType.Glass)) {
						continue;
					}
					break;
				}
				
				case TilePrimaryPropertyType.Control: {
					var control = s.TileObject.PrimaryPropertyForType<TilePrimaryPropertyControl>();
					if (control.IsOn()) {
						continue;
					}
					break;
				}
				
				case TilePrimaryPropertyType.FireworkPad:
					continue;
				
				case TilePrimaryPropertyType.Burrow: {
					var burrow = s.TileObject.PrimaryPropertyForType<TilePrimaryPropertyBurrow>();
					if (burrow.IsInvincible()) {
						continue;
					}
					break;
				}
			}

			AddSlotWithPriority(boardController.PriorityForFirework(s), s, TilesByPriority);
		}
		
		// Shuffling each group makes the pick random among slots that share a priority, because
		// the loop below takes them in list order.
		foreach (List<TileSlot> t in TilesByPriority.Values) {
			t.Shuffle();
		}
		
		var boardAnimations = new List<BoardAnimationFirework>();
		float maxAnimationLength = 0f;
		
		var sortedTileKeys = TilesByPriority.Keys.ToList();
		sortedTileKeys.Sort();		
		// With targetsCount 1 the limit is 2, so the loops stop right after the first target is
		// added.
		int targetsToAdd = this.targetsCount+1;		// Plus one since the firework's own slot is already in the match
		foreach (int key in sortedTileKeys) {
			var tileSlots = TilesByPriority[key];
			foreach (var s in tileSlots) {
				matchedTiles.TileSlots.Add(s);
				matchedTiles.affectedProperties.Update(s,s.PropertiesAffectedBySpecialTileType(this.Type));
				
				var a = BoardAnimationFirework.MakeObject(slot,s);
				maxAnimationLength = Mathf.Max(maxAnimationLength, a.AnimationTime());
				boardAnimations.Add(a);
				
				if (matchedTiles.TileSlots.Count == targetsToAdd) {
					break;
				}
			}
			
			// Repeats the check to leave the outer loop too; if there are fewer eligible slots
			// than the limit, all of them are taken.
			if (matchedTiles.TileSlots.Count == targetsToAdd) {
				break;
			}
		}
		
		foreach (var boardAnimation in boardAnimations) {
			// Delaying shorter flights by the difference makes them all land at once: lengths 0.4
			// and 0.6 give waits of 0.2 and 0.
			boardAnimation.waitTime = maxAnimationLength-boardAnimation.AnimationTime();
			boardController.levelState.boardAnimations.Add(boardAnimation);
		}
		// The match is queued even when no target was found, holding only the firework's slot.
		boardController.levelState.matchedTiles.Add(matchedTiles);
	}
	
	void AddSlotWithPriority(int priority, TileSlot slot, Dictionary<int,List<TileSlot>> slots) {
		var list = slots.GetValueOrDefault(priority);
		if (list == null) {
			list = new List<TileSlot>();
			slots.Add(priority, list);
		}
		
		list.Add(slot);
	}
}
#endregion

}
