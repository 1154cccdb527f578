/*
 * Runs once on entering the Matching state. It asks the board's match finder about each slot from
 * SlotWithTileEnumerator and keeps only matches that share no slot with one already kept. Each
 * kept match may be given a special tile to create, and is then appended to
 * levelState.matchedTiles. If that list then holds any entry, the streak counters rise, a match
 * sound plays and the animator moves to Removing; otherwise it moves to AutoActivateControllables.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.Game {
public class AppBoardStateMatching : AppBoardStateBehaviour
{
	public static readonly string stateName = "Matching";

	public const string SFX_MATCH_ = "sfx_match_";

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Holds every slot already claimed by a kept match, so each slot belongs to at most one
		// match per pass.
		HashSet<TileSlot> matchedSlots = new HashSet<TileSlot>();

		List<MatchedTiles> matchData = new List<MatchedTiles>();

		// One pooled scratch object is passed to the finder for every slot, so a kept result is
		// copied into a freshly fetched object before the next slot reuses it.
		MatchedTiles workingData = MatchedTiles.Registry.Fetch();
		var slotIterator = Board.SlotWithTileEnumerator<TileSlot>();
		while(slotIterator.MoveNext())
		{
			TileSlot cur = slotIterator.Current;

			if (matchedSlots.Contains(cur))
			{
				continue;
			}

			Board.MatchFinder.FindMatchForTileSlot(cur, workingData);
			if (workingData.TileSlots.Count == 0)
			{
				continue;
			}

			// An overlapping match is dropped whole, not merged, so the match found first in
			// enumeration order keeps the shared slots.
			if(workingData.TileSlots.Overlaps(matchedSlots))
			{
				continue;
			}

			foreach (TileSlot t in workingData.TileSlots)
			{
				matchedSlots.Add(t);
			}

			var newMatch = MatchedTiles.Registry.Fetch();
			newMatch.Copy(workingData);
			matchData.Add(newMatch);
		}

		// Specials are chosen before the matches are published, so Removing finds specialToCreate
		// already set.
		FindSpecialTiles(matchData);

		foreach(MatchedTiles match in matchData)
		{
			AppBoardControllerObject.levelState.matchedTiles.Add(match);
		}

		if(AppBoardControllerObject.levelState.matchedTiles.Count > 0)
		{
			AppBoardControllerObject.levelState.consecutiveMatches++;
			AppBoardControllerObject.levelState.consecutiveBigWordMatches++;

			// The sound index is the streak capped at 8: a streak of 3 plays sfx_match_3.wav, and
			// any streak of 8 or more plays sfx_match_8.wav.
			int sfxNumber = Mathf.Min(8, AppBoardControllerObject.levelState.consecutiveMatches);
			Singleton<Belsavel.Audio.AudioController>.Instance.PlaySFX(SFX_MATCH_ + sfxNumber + ".wav", 1, 0);
			StateMachineUtils.TransitionToState(animator, AppBoardStateRemoving.stateName);
		}
		else
		{
			StateMachineUtils.TransitionToState(animator, AppBoardStateAutoActivateControllables.stateName);
		}
	}

	/// <summary>
	/// For each match whose descriptor names a special type the controller allows, anchors the
	/// special at whichever swapped slot the match contains, with slot1Swapped checked first. The
	/// descriptor is then stored on the match; if neither swapped slot is in the match,
	/// descriptor.slot keeps the value it came with.
	/// </summary>
	private void FindSpecialTiles(List<MatchedTiles> matchedTiles)
	{
		foreach(MatchedTiles matched in matchedTiles)
		{
			SpecialTileDescriptor descriptor = matched.SpecialTileDescriptor(Board);
			if (descriptor.specialTileType == SpecialTileType.None)
			{
				continue;
			}

			if(!AppBoardControllerObject.CanCreateSpecialTile(descriptor.specialTileType))
			{
				continue;
			}

			TileSlot swapped1 = AppBoardControllerObject.levelState.slot1Swapped;
			TileSlot swapped2 = AppBoardControllerObject.levelState.slot2Swapped;

			if(matched.TileSlots.Contains(swapped1))
			{
				descriptor.slot = swapped1;
			}
			else if(matched.TileSlots.Contains(swapped2))
			{
				descriptor.slot = swapped2;
			}

			// The color is read here, while the anchor slot still holds its matched tile.
			descriptor.tileColor = descriptor.slot.TileObject.TileColor;

			matched.specialToCreate = descriptor;
		}
	}
}
}
