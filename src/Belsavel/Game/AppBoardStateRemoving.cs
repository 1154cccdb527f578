/*
 * On entering, drains levelState.matchedTiles in rounds. Each round indexes matches by slot,
 * updates tiles next to the matches, and lets each matched slot update with every match touching
 * it. Adjacent tiles that become removable are queued as new one-slot matches for the next round.
 * Collected specials are then spawned as falling tiles in empty anchor slots, the MatchedTiles
 * pool is reset, and control passes to PostRemovalAnimations. On exit, every slot's damage count
 * and maxDamagePerProperty go back to zero.
 */
using System.Collections.Generic;
using UnityEngine;

using Belsavel.Core;

namespace Belsavel.Game {
public class AppBoardStateRemoving : AppBoardStateBehaviour
{
	public static readonly string stateName = "Removing";

	public const string SFX_SPECIALPIECE_CREATE = "sfx_specialpiece_create.wav";

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		RemoveMatchesAndApplySpecialTiles();

		MakeSpecialTiles();

		AppBoardControllerObject.levelState.matchedTiles.Clear();

		// The pool is reset only after matchedTiles is cleared, so no list still holds entries
		// taken from it.
		MatchedTiles.Registry.Reset();

		StateMachineUtils.TransitionToState(animator, AppBoardStatePostRemovalAnimations.stateName);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		AppBoardControllerObject.levelState.maxDamagePerProperty = 0;

		var board = AppBoardControllerObject.Board;
		var iter = board.SlotEnumerator<TileSlot>();
		while (iter.MoveNext())
		{
			iter.Current.ResetDamageCount();
		}
	}

	void RemoveMatchesAndApplySpecialTiles()
	{
		var matches = AppBoardControllerObject.levelState.matchedTiles;

		// Kept across rounds; its lists are emptied, not removed, so a key left from an earlier
		// round has an empty list and UpdateSlotsInMatch skips it.
		Dictionary<TileSlot, List<MatchedTiles>> slotMatches = new Dictionary<TileSlot, List<MatchedTiles>>();

		List<TileSlot> adjacentSlotsToUpdate = new List<TileSlot>();

		while(AppBoardControllerObject.levelState.matchedTiles.Count > 0) // while loop because applying special tiles could add new matches
		{
			foreach(List<MatchedTiles> value in slotMatches.Values)
			{
				value.Clear();
			}

			adjacentSlotsToUpdate.Clear();

			float maxDelay = 0;

			foreach (var match in matches)
			{
				foreach(TileSlot slot in match.TileSlots)
				{
					List<MatchedTiles> arr = slotMatches.GetValueOrDefault(slot);
					if(arr == null)
					{
						arr = new List<MatchedTiles>();
						slotMatches.Add(slot, arr);
					}
					arr.Add(match);
				}

				// The longest RemovalDelay in the round, used for every adjacent update; for
				// example, delays of 0.2 and 0.5 give 0.5.
				maxDelay = Mathf.Max(maxDelay, match.RemovalDelay);

				adjacentSlotsToUpdate.AddRange(match.adjacentMatchSlots);

				if (match.specialToCreate != null)
				{
					_specialTilesToCreate.Add(match.specialToCreate);
				}
			}

			// Cleared before the updates below run, so the loop repeats only if they add new
			// entries.
			AppBoardControllerObject.levelState.matchedTiles.Clear();

			UpdateAdjacentSlotsInMatch(adjacentSlotsToUpdate, maxDelay);

			UpdateSlotsInMatch(slotMatches);
		}
	}

	void UpdateAdjacentSlotsInMatch(List<TileSlot> adjacentSlotsToUpdate, float delay)
	{
		foreach(TileSlot slot in adjacentSlotsToUpdate)
		{
			if(slot.TileObject == null)
			{
				continue;
			}

			slot.TileObject.UpdatePropertiesWithAdjacentMatch(AppBoardControllerObject, delay);

			// Removability is sampled before RemoveProperties runs, so it reflects the tile as
			// left by the adjacent update.
			bool canRemove = slot.TileObject.CanBeRemoved();
			slot.TileObject.RemoveProperties(AppBoardControllerObject);

			if(!canRemove)
			{
				continue;
			}

			MatchedTiles match = MatchedTiles.Registry.Fetch();
			match.TileSlots.Add(slot);
			// The queued match carries an activation with this round's delay, which the next round
			// folds into its maxDelay.
			match.activatingSpecial = new SpecialTileActivation {removalDelay = delay};
			AppBoardControllerObject.levelState.matchedTiles.Add(match);
		}
	}

	void UpdateSlotsInMatch(Dictionary<TileSlot, List<MatchedTiles>> matches)
	{
		foreach (var kvp in matches)
		{
			if (kvp.Value.Count > 0)
			{
				kvp.Key.UpdateWithMatches(AppBoardControllerObject, kvp.Value);
			}
		}
	}

	private void MakeSpecialTiles()
	{
		foreach (SpecialTileDescriptor desc in _specialTilesToCreate)
		{
			if (desc.slot.TileObject != null)
			{
				// there's already something here, skip making the tile
				continue;
			}

			Singleton<Belsavel.Audio.AudioController>.Instance.PlaySFX(SFX_SPECIALPIECE_CREATE, 1, 0);

			TilePrimaryPropertySpecialMessage specialProperty = new TilePrimaryPropertySpecialMessage();
			specialProperty.tileColor = desc.tileColor;
			specialProperty.specialType = desc.specialTileType;

			AppTileMessage newTileData = new AppTileMessage();
			newTileData.primary.SetProperty(TilePrimaryPropertyType.Special, specialProperty);

			Vector2 spawnPosition = AppBoardControllerObject.Board.WorldPositionFromGamePosition (desc.slot.X, desc.slot.Y);
			// The special spawns at its anchor slot's own world position.
			AppBoardControllerObject.Board.TileFactory.MakeFallingTileForSlot(newTileData, desc.slot, spawnPosition, AppBoardControllerObject.Board);
		}

		// The list is a field, so it is emptied here to keep descriptors from carrying into the
		// next visit of this state.
		_specialTilesToCreate.Clear();
	}

	private List<SpecialTileDescriptor> _specialTilesToCreate = new List<SpecialTileDescriptor> ();
}
}
