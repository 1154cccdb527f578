/*
 * Holds the result of one match or candidate move. That covers the matched slots, the pair to
 * swap, the special tile to create or the one that activated it, adjacent slots, and the affected
 * properties for each slot. Instances come from a static registry whose dump action calls Reset,
 * so Reset must clear every field that reuse could carry over. SpecialTileDescriptor tests the
 * match against special-tile patterns in a fixed priority order. Equality and hashing look only at
 * the swap pair, regardless of which slot comes first.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	public class MatchedTiles : IMatchedTiles, IEquatable<MatchedTiles>
	{
		private static List<MatchPattern> _matchPatterns;

		public MatchedTiles()
		{
			TileSlots = new HashSet<ITileSlot>();
			adjacentMatchSlots = new HashSet<TileSlot>();
		}

		/// <summary>
		/// Copy allocates every collection, so this constructor needs no other initialization.
		/// </summary>
		public MatchedTiles(MatchedTiles other)
		{
			Copy(other);
		}

		/// <summary>
		/// Built lazily once; list order is priority, so the first pattern that fits wins in
		/// SpecialTileDescriptor.
		/// </summary>
		private static List<MatchPattern> _MatchPatterns
		{
			get
			{
				if (_matchPatterns == null)
				{
					_matchPatterns = new List<MatchPattern>();
					_matchPatterns.AddRange(SpecialTileTypeDestroyer.Patterns);
					_matchPatterns.AddRange(SpecialTileCrossBlaster.Patterns);
					_matchPatterns.AddRange(SpecialTileColumnBlaster.Patterns);
					_matchPatterns.AddRange(SpecialTileRowBlaster.Patterns);
					_matchPatterns.AddRange(SpecialTileFirework.Patterns);
				}

				return _matchPatterns;
			}
		}

		public HashSet<ITileSlot> TileSlots { get; set; }

		public TileSlot slot1ToSwap;
		public TileSlot slot2ToSwap;
		public SpecialTileDescriptor specialToCreate;
		public SpecialTileActivation activatingSpecial;
		public HashSet<TileSlot> adjacentMatchSlots;

		public Dictionary<TileSlot, AffectedProperties> affectedProperties = new Dictionary<TileSlot, AffectedProperties>();

		public bool isSpecialSwap;
		
		public void Reset()
		{
			TileSlots.Clear();
			slot1ToSwap = null;
			slot2ToSwap = null;
			specialToCreate = null;
			activatingSpecial = null;
			adjacentMatchSlots.Clear();
			affectedProperties.Clear();
			isSpecialSwap = false;
		}

		public float RemovalDelay {
			get {
				return activatingSpecial != null ? activatingSpecial.removalDelay : 0;
			}
		}
		
		public void Copy(MatchedTiles other)
		{
			// New collections are made so that a later Reset on the source does not empty this
			// copy; the slot and special references are still shared.
			TileSlots = new HashSet<ITileSlot>(other.TileSlots);
			slot1ToSwap = other.slot1ToSwap;
			slot2ToSwap = other.slot2ToSwap;
			specialToCreate = other.specialToCreate;
			activatingSpecial = other.activatingSpecial;
			adjacentMatchSlots = new HashSet<TileSlot>(other.adjacentMatchSlots);
			affectedProperties = new Dictionary<TileSlot, AffectedProperties>(other.affectedProperties);
			isSpecialSwap = other.isSpecialSwap;
		}

		public SpecialTileDescriptor SpecialTileDescriptor(IPuzzleBoard board)
		{
			var selectedType = new SpecialTileDescriptor();
			selectedType.specialTileType = SpecialTileType.None;
			// Three or fewer slots never create a special tile.
			if (TileSlots.Count <= 3)
				return selectedType;
			foreach (var matchPattern in _MatchPatterns)
			{
				var slot = matchPattern.CreateForMatch(this, board);
				if (slot != null)
				{
					selectedType.specialTileType = matchPattern.type;
					selectedType.slot = slot;
					break;
				}
			}
			return selectedType;
		}

		public bool HasSlotsToSwap()
		{
			if (slot1ToSwap == null)
				return false;

			if (slot2ToSwap == null)
				return false;

			return true;
		}
		/// <summary>
		/// The pair is unordered, so (a,b) equals (b,a); the matched slots are not compared.
		/// </summary>
		public bool Equals(MatchedTiles other)
		{
			if (other == null)
				return false;
			if (slot1ToSwap == other.slot1ToSwap && slot2ToSwap == other.slot2ToSwap)
				return true;
			return slot1ToSwap == other.slot2ToSwap && slot2ToSwap == other.slot1ToSwap;
		}

		public override int GetHashCode()
		{
			TileSlot comp1 = slot1ToSwap;
			TileSlot comp2 = slot2ToSwap;

			// sort the slots
			if (slot1ToSwap == null || slot2ToSwap == null)
				return 0;
			// Ordering the pair makes (a,b) and (b,a) hash the same, as Equals requires; a missing
			// slot hashes to 0.
			if (slot1ToSwap.CompareTo(slot2ToSwap) > 0)
			{
				comp1 = slot2ToSwap;
				comp2 = slot1ToSwap;
			}

			// The multiply is allowed to wrap on overflow.
			unchecked
			{
				var hashCode = 0;
				hashCode = (hashCode * 397) ^ comp1.X;
				hashCode = (hashCode * 397) ^ comp1.Y;
				hashCode = (hashCode * 397) ^ comp2.X;
				hashCode = (hashCode * 397) ^ comp2.Y;
				return hashCode;
			}
		}

		/// <summary>
		/// Does nothing unless both specials exist. Otherwise it copies the activator's delay and,
		/// for blaster activations with an origin, adds the slot's distance times
		/// animationDistanceDelay; for example, a distance of 3 adds three times that delay.
		/// </summary>
		public void SetRemovalDelay(TileSlot slot, SpecialTileActivation specialThatActivatedThis)
		{
			if (specialThatActivatedThis == null)
				return;

			if (activatingSpecial == null)
				return;

			activatingSpecial.removalDelay = specialThatActivatedThis.removalDelay;

			if (specialThatActivatedThis.origin != null && specialThatActivatedThis.ActivatedByBlaster())
				activatingSpecial.removalDelay += slot.Distance(specialThatActivatedThis.origin) * BoardAnimationBlaster.animationDistanceDelay;
		}

		private static ObjectRegistry<MatchedTiles> _registry;

		public static ObjectRegistry<MatchedTiles> Registry
		{
			get {
				if (_registry == null) {
					_registry = new ObjectRegistry<MatchedTiles>();
					// Pooled objects are reset when dumped, so a later Fetch starts empty.
					_registry.onDumpAction = (MatchedTiles mt) => {
						mt.Reset();
					};
				}
				return _registry;
			}
		}
	}
}
