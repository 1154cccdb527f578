/*
 * Finds matches on a puzzle board and searches for moves that make them. FindMatchForTileSlot
 * floods out from a slot through mutually matching neighbors. It then keeps only slots that lie in
 * a run of three or in a 2x2 block, and lets the board add adjacent slots.
 * FindPotentialMatchesForTileSlot tries each valid swap by swapping tiles on the real board,
 * testing, and swapping back. FindSuggestedTiles and MoveCount run that search over every slot.
 * The candidate lists are static and are shared by all instances; results are pooled MatchedTiles
 * fetched from the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belsavel.Puzzle;
using Random = UnityEngine.Random;

namespace Belsavel.Game
{
	public class MatchFinder : IMatchFinder
	{
		private IPuzzleBoard _board;

		// Cached variable, always use in local scope and clear after use!
		private HashSet<ITileSlot> _filteredSlots = new HashSet<ITileSlot>();

		// constructors...
		public MatchFinder(IPuzzleBoard board)
		{
			_board = board;
		}

		/// <summary>
		/// These lists are shared across all MatchFinder instances and are refilled after clearing
		/// on each use.
		/// </summary>
		private static List<IMatchedTiles> _potentialMatches = new List<IMatchedTiles>();
		private static List<IMatchedTiles> _potentialSpecialSwaps = new List<IMatchedTiles>();
		/// <summary>
		/// Holds the candidates that are tied for best within one FindSuggestedTiles call.
		/// </summary>
		private static List<MatchedTiles> _currentBestMatches = new List<MatchedTiles>();

		//IMatchFinder
		public void FindMatchForTileSlot(ITileSlot tileSlot, IMatchedTiles match)
		{
			var matchedTiles = (MatchedTiles)match;
			if (matchedTiles == null) return;
			// The same instance is reused across calls, so earlier results are cleared first.
			matchedTiles.Reset();
			var slot = tileSlot as TileSlot;
			// The flood fill collects every connected matching slot; the filter then trims that
			// set to real match shapes.
			FindPossibleMatchedNeighborForTile(slot, matchedTiles);
			FilterTilesWithoutMatch(matchedTiles, _filteredSlots);
			((AppPuzzleBoard)_board).AddAdjacentTilesToMatch(matchedTiles);

			// There's a problem with dropper moves and the AddAdjacentTilesToMatch routine. This fixes it...
			// We'll add the slot itself IF it is a dropper, AND it hasn't been added already, AND it has an ingredient
			if (!slot.properties.ContainsKey(TileSlotPropertyType.Chain) && slot.properties.ContainsKey(TileSlotPropertyType.DropTarget) && slot.TileObject != null && slot.TileObject.HasDropIngredientPropertyType())
			{
				// This runs after filtering, so a dropper slot is kept even if it is not part of a
				// run.
				matchedTiles.TileSlots.Add(slot);
			}
		}
		
		/// <summary>
		/// Depth-first: the slot is added before its neighbors are visited, so the Contains check
		/// stops revisits. A slot without a tile ends the branch without being added.
		/// </summary>
		private void FindPossibleMatchedNeighborForTile(TileSlot tileSlot, MatchedTiles matchedTiles)
		{
			if (matchedTiles == null) return;
			var tile = tileSlot.TileObject;
			if (tile == null) return;
			
			matchedTiles.TileSlots.Add(tileSlot);

			for (int i = 0; i < tileSlot.Neighbors.Count; ++i)
			{
				var neighbor = (TileSlot)tileSlot.Neighbors[i];
				// The match must hold from both sides before the neighbor is followed.
				if (!tileSlot.CanMatchWith(neighbor))
					continue;

				if (!neighbor.CanMatchWith(tileSlot))
					continue;

				if (matchedTiles.TileSlots.Contains(neighbor))
					continue;

				// ok, matches. try to add them...
				FindPossibleMatchedNeighborForTile(neighbor, matchedTiles);
			}
		}

		private void FilterTilesWithoutMatch(MatchedTiles matchedTiles, HashSet<ITileSlot> filteredSlots)
		{
			// Fewer than three connected slots cannot form a match, so the set is emptied.
			if (matchedTiles.TileSlots.Count < 3)
			{
				matchedTiles.TileSlots.Clear();
				return;
			}

			// This is a costly algorithm... We're just going to lazy instantiate and clear as needed. will help reduce garbage.
			if (filteredSlots == null)
				filteredSlots = new HashSet<ITileSlot>();
			else
				filteredSlots.Clear();

			ITileSlot slot = null;
			// x and y alias this same array of directions.
			int[] xy = { -1, 1 };
			int[] x = xy;
			int[] y = xy;
			foreach (var currentSlot in matchedTiles.TileSlots)
			{
				int matchesX = 1;
				int matchesY = 1;
				bool bContinue = false;

				// matchesX and matchesY start at 1 for the slot itself and add up across both
				// directions. For the middle of a row of three, the left pass gives matchesX 2 and
				// the right pass 3, so the slot is kept.
				for (int i = 0; i < xy.Length && !bContinue; ++i)
				{
					// Walks at most two steps and stops at the board edge or at the first slot
					// outside the match.
					for (int j = 1; j <= 2; ++j)
					{
						slot = _board.SlotAtPosition<ITileSlot>(currentSlot.X + j * xy[i], currentSlot.Y);
						if (slot == null)
							break;

						if (!matchedTiles.TileSlots.Contains(slot))
							break;

						matchesX++;
					}

					for (int j = 1; j <= 2; ++j)
					{
						slot = _board.SlotAtPosition<ITileSlot>(currentSlot.X, currentSlot.Y + j * xy[i]);
						if (slot == null)
							break;

						if (!matchedTiles.TileSlots.Contains(slot))
							break;

						matchesY++;
					}

					if (matchesY >= 3 || matchesX >= 3)
					{
						bContinue = true;
						break;
					}
				}

				// Otherwise keep the slot if it is a corner of a 2x2 block of matched slots.
				Belsavel.Puzzle.ITileSlot sX = null, sY = null, sXY = null;
				// Tries all four diagonal quadrants; any quadrant whose three neighbors are all
				// matched keeps the slot.
				for (int i = 0; i < x.Length && !bContinue; ++i)
					for (int j = 0; j < y.Length && !bContinue; ++j)
					{
						sX = _board.SlotAtPosition<ITileSlot>(currentSlot.X + x[i], currentSlot.Y);
						sY = _board.SlotAtPosition<ITileSlot>(currentSlot.X, currentSlot.Y + xy[j]);
						sXY = _board.SlotAtPosition<ITileSlot>(currentSlot.X + x[i], currentSlot.Y + xy[j]);
						if (sX == null || !matchedTiles.TileSlots.Contains(sX))
							continue;

						if (sY == null || !matchedTiles.TileSlots.Contains(sY))
							continue;

						if (sXY == null || !matchedTiles.TileSlots.Contains(sXY))
							continue;

						bContinue = true;
					}

				if (bContinue)
					filteredSlots.Add(currentSlot);
			}
			
			// For example, an L of five stays whole, while a single slot branching off a row of
			// three is removed.
			matchedTiles.TileSlots.IntersectWith(filteredSlots);
		}

		/// <summary>
		/// Once any special swap is found, only special swaps are collected from then on, and
		/// earlier plain matches are dropped. Otherwise plain matches are ranked by the special
		/// tile they would create, and all candidates tied at the highest rank are kept. One
		/// candidate is picked at random, or null is returned if there is none.
		/// </summary>
		public MatchedTiles FindSuggestedTiles()
		{
			_currentBestMatches.Clear();
			var specialFoundSoFar = SpecialTileType.None;
			var considerSwapOnly = false;
			var slots = _board.SlotEnumerator<TileSlot>();
			while (slots.MoveNext())
			{
				TileSlot slot = slots.Current;
				FindPotentialMatchesForTileSlot(slot, considerSwapOnly, _potentialMatches, _potentialSpecialSwaps);
				if (_potentialSpecialSwaps.Count > 0)
				{
					if (!considerSwapOnly)
					{
						considerSwapOnly = true;
						_currentBestMatches.Clear();
					}
					for (int i = 0; i < _potentialSpecialSwaps.Count; ++i)
						_currentBestMatches.Add((MatchedTiles)_potentialSpecialSwaps[i]);
					continue;
				}
				if (_potentialMatches.Count > 0 && !considerSwapOnly)
				{
					foreach (MatchedTiles potentialMatch in _potentialMatches)
					{
						var special = potentialMatch.SpecialTileDescriptor(_board);
						// A larger SpecialTileType value ranks higher.
						if (special.specialTileType < specialFoundSoFar)
							continue;
						if (special.specialTileType > specialFoundSoFar)
						{
							specialFoundSoFar = special.specialTileType;
							_currentBestMatches.Clear();
						}
						_currentBestMatches.Add(potentialMatch);
					}
				}
			}

			if (_currentBestMatches.Count > 0)
			{
				// The int overload of Random.Range excludes the maximum, so the index stays inside
				// the list.
				var selectedIndex = Random.Range(0, _currentBestMatches.Count);
				var selectedMatch = _currentBestMatches.ElementAt(selectedIndex);
				_currentBestMatches.Clear();
				return selectedMatch;
			}

			return null;
		}

		/// <summary>
		/// A null list ends the call early. The CompareTo check tries each neighbor pair only from
		/// the lower-ordered slot.
		/// </summary>
		public void FindPotentialMatchesForTileSlot(ITileSlot iTileSlot,
			bool onlyConsiderSwaps,
			List<IMatchedTiles> potentialMatches,
			List<IMatchedTiles> potentialSpecialSwaps)
		{
			if (potentialMatches == null)
				return;
			potentialMatches.Clear();
			if (potentialSpecialSwaps == null)
				return;
			potentialSpecialSwaps.Clear();
			
			var slot = (TileSlot)iTileSlot;
			
			if (slot.TileObject == null) return;
			
			// These two are scratch buffers reused for every neighbor; the results are copied into
			// fresh registry objects before being stored.
			var matchedTiles1 = MatchedTiles.Registry.Fetch();
			var matchedTiles2 = MatchedTiles.Registry.Fetch();
			
			for (int i = 0; i < slot.Neighbors.Count; ++i)
			{
				var toSwap = (TileSlot)slot.Neighbors[i];
				if (slot.CompareTo(toSwap) > 0)
					continue;
				var toSwapTile = toSwap.TileObject;
				if (toSwapTile == null)
					continue;
				if (!(_board.IsValidMove(slot, toSwap)))
					continue;
				// The swap is applied to the real board so the search sees the layout after the
				// move; the swap at the end of the loop body restores it.
				slot.SwapTilesWithSlot(toSwap);
				// A swap that triggers a special effect is recorded as a special swap instead of
				// being scanned for matches.
				var specialSwap = slot.SwapSpecialEffectWithSlot(toSwap);
				if (specialSwap != SpecialSwapType.None)
				{
					var specialSwapTiles = MatchedTiles.Registry.Fetch();
					specialSwapTiles.slot1ToSwap = slot;
					specialSwapTiles.slot2ToSwap = toSwap;
					specialSwapTiles.isSpecialSwap = true;
					potentialSpecialSwaps.Add(specialSwapTiles);
				}
				else if (!onlyConsiderSwaps)
				{
					FindMatchForTileSlot(slot, matchedTiles1);
					FindMatchForTileSlot(toSwap, matchedTiles2);
					
					// Each side of the swap is checked separately, so one swap can yield two
					// entries. slot1ToSwap is the slot whose new tile forms that match.
					if (matchedTiles1.TileSlots.Count >= 3)
					{
						matchedTiles1.slot1ToSwap = slot;
						matchedTiles1.slot2ToSwap = toSwap;
						var copiedMatchedTiles = MatchedTiles.Registry.Fetch();
						copiedMatchedTiles.Copy(matchedTiles1);
						potentialMatches.Add(copiedMatchedTiles);
					}
					
					if (matchedTiles2.TileSlots.Count >= 3)
					{
						matchedTiles2.slot1ToSwap = toSwap;
						matchedTiles2.slot2ToSwap = slot;
						var copiedMatchedTiles = MatchedTiles.Registry.Fetch();
						copiedMatchedTiles.Copy(matchedTiles2);
						potentialMatches.Add(copiedMatchedTiles);
					}
				}
				slot.SwapTilesWithSlot(toSwap);
			}
		}
		
		/// <summary>
		/// A swap that matches on both sides counts twice; the static lists are left empty
		/// afterwards.
		/// </summary>
		public int CountPotentialMatchesForTileSlot(ITileSlot slot)
		{
			FindPotentialMatchesForTileSlot(slot, false, _potentialMatches, _potentialSpecialSwaps);
			var count = _potentialMatches.Count + _potentialSpecialSwaps.Count;
			_potentialMatches.Clear();
			_potentialSpecialSwaps.Clear();
			return count;
		}

		/// <summary>
		/// Each neighbor pair is tried from only one side, so a swap is not counted again through
		/// its second slot.
		/// </summary>
		public int MoveCount()
		{
			var slots = _board.SlotEnumerator<TileSlot>();
			var sum = 0;

			while (slots.MoveNext())
				sum += CountPotentialMatchesForTileSlot(slots.Current);

			return sum;
		}
	}
}
