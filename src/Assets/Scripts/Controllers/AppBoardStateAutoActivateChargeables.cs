/*
 * Auto-activates chargeable tiles when every one of them on the board is fully charged. It
 * collects the chargeable slots into a single matched-tiles group. Outside boss levels it reports
 * each slot's removal to the board controller. If that group can fill a recipe, it becomes the
 * level's pending match and the charges are disabled; otherwise the charges are reset. It then
 * moves to Removing when matches are pending, or to ConveyorBelt when none are.
 */
using Belsavel.UI;
using UnityEngine;
using System.Collections.Generic;
using Belsavel.Puzzle;
using Belsavel.Audio;

namespace Belsavel.Game
{
	public class AppBoardStateAutoActivateChargeables : AppBoardStateBehaviour
	{
		public static readonly string stateName = "AutoActivateChargeables";

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var chargeableSlots = new List<TileSlot>();
			var matchedTilesList = new List<MatchedTiles>();
			var matchedTiles = MatchedTiles.Registry.Fetch();
			bool ready = true;
			var slots = Board.SlotWithTileEnumerator<TileSlot>();
			while (slots.MoveNext())
			{
				var slot = slots.Current;
				if (slot.TileObject.PrimaryProperty.PropertyType () != TilePrimaryPropertyType.Chargeable)
				{
					continue;
				}

				var chargeable = slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyChargeable>();
				// The first chargeable that is not full ends the scan and sets ready to false, so
				// no chargeable activates.
				if (!chargeable.FullyCharged())
				{
					ready = false;
					break;
				}

				chargeableSlots.Add(slot);
				matchedTiles.TileSlots.Add(slot);
			}
			// The list is built even when activation is skipped.
			matchedTilesList.Add(matchedTiles);

			// Only proceed if chargeables are ready and at least one is on the board
			if (chargeableSlots.Count > 0 && ready)
			{
				// In boss levels the removal update is skipped, but the recipe check and the
				// charge changes below still run.
				if (Singleton<AppGameController>.Instance.PuzzleGame.levelData.appLevel.goal.levelType != LevelType.Boss)
				{
					foreach (var slot in chargeableSlots)
					{
						AppBoardControllerObject.UpdateGameWithTileRemovalAtSlot(slot, matchedTiles);
					}
				}

                // When the recipe can be filled, the chargeables stay in play as the pending match
                // and their charge is disabled; when it cannot, their charge starts over.
                if (AppBoardControllerObject.CanRecipeBeFilledWithMatch(matchedTiles))
                {
                    AppBoardControllerObject.levelState.matchedTiles = matchedTilesList;
                    foreach (TileSlot chargeableSlot in matchedTiles.TileSlots)
                    {
                        chargeableSlot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyChargeable>().DisableCharge();
                    }
                }
                else
                {
                    foreach (TileSlot chargeableSlot in matchedTiles.TileSlots)
                    {
                        chargeableSlot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyChargeable>().ResetCharge();
                    }
                }
				AudioController.Instance.PlaySFXNoOverlap("sfx_chargeables_activated.wav", 10);
			}

			// Checks any matched tiles in level state, whether they were stored above or earlier.
			if (AppBoardControllerObject.levelState.matchedTiles.Count > 0)
			{
				StateMachineUtils.TransitionToState(animator, AppBoardStateRemoving.stateName);
			}
			else
			{
				StateMachineUtils.TransitionToState(animator, AppBoardStateConveyorBelt.stateName);
			}
		}
	}
}
