/*
 * Turns burrows in the Targeted state into reinforced burrows that trap their neighbours. On entry
 * it collects unchained Targeted burrows. For each one it records the 3×3 positions of its
 * eligible neighbours as SpreadIndices, adds those neighbour slots to a shared target list, and
 * marks the burrow Occupied. It queues one burrow animation if any burrow was found. Once
 * animations finish, every target slot gains a Trapped property or has its count raised, each
 * burrow becomes Reinforced, and the machine moves to AutoActivateChargeables. The list fields
 * carry data from entry to update.
 */
using UnityEngine;
using System.Collections.Generic;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	public class AppBoardStateBurrowReinforcing : AppBoardStateBehaviour
	{
		public static readonly string stateName = "BurrowReinforcing";
		/// <summary>
		/// Burrows collected on entry; the update reads the same list.
		/// </summary>
		List<TileSlot> _burrowSlots = new List<TileSlot>();
		/// <summary>
		/// Neighbour slots to trap; a slot next to two burrows appears twice.
		/// </summary>
		List<TileSlot> _targetSlots = new List<TileSlot>();
		/// <summary>
		/// Scratch list for one burrow's 3×3 indices; it is refilled for each burrow.
		/// </summary>
		List<int> _targetIndices = new List<int>();

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			ReinforceBurrows();
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (AppBoardControllerObject.levelState.boardAnimations.Animating())
			{
				return;
			}

            // A slot listed twice is trapped twice: the first call adds Trapped with count 1 and
            // the second raises the count to 2.
            for (int i = 0; i < _targetSlots.Count; i++)
            {
                TrapSlot(_targetSlots[i]);
            }

			for (int i = 0; i < _burrowSlots.Count; i++)
			{
				var burrowProperty = _burrowSlots[i].TileObject.PrimaryPropertyForType<TilePrimaryPropertyBurrow>();
				burrowProperty.State = BurrowState.Reinforced;
			}

            StateMachineUtils.TransitionToState(animator, AppBoardStateAutoActivateChargeables.stateName);
		}

		// Burrow Reinforcing Methods

		private void ReinforceBurrows()
		{
			RefreshTargetedBurrowSlots();
			// Cleared once for all burrows, not per burrow, so targets from every burrow
			// accumulate here.
			_targetSlots.Clear();

			for (int i = 0; i < _burrowSlots.Count; i++)
			{
				TileSlot slot = _burrowSlots[i];
				TilePrimaryPropertyBurrow matchedBurrowProperty = slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyBurrow>();

				// Get surrounding slots and indices
				RefreshSurroundingTargetSlots(slot);

				// Update burrow property
				matchedBurrowProperty.SpreadIndices = new List<int>(_targetIndices);
				matchedBurrowProperty.State = BurrowState.Occupied;
			}

			if (_burrowSlots.Count > 0)
			{
				// One shared animation covers all burrows found this pass.
				var boardAnimation = BoardAnimationBurrow.MakeObject();
				AppBoardControllerObject.levelState.boardAnimations.Add(boardAnimation);
			}
		}

		private void RefreshTargetedBurrowSlots()
		{
			_burrowSlots.Clear();
			var slots = boardController.Board.SlotWithTileEnumerator<TileSlot>();
			while (slots.MoveNext())
			{
				var slot = slots.Current;
				// Chained burrows are never collected.
				if (slot.properties.ContainsKey(TileSlotPropertyType.Chain))
				{
					continue;
				}

				if (slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Burrow && slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyBurrow>().State == BurrowState.Targeted)
				{
					_burrowSlots.Add(slot);
				}
			}
		}

		private void RefreshSurroundingTargetSlots(TileSlot slot)
		{
			_targetIndices.Clear();

			// The outer variable named row walks X and the inner one named col walks Y, covering
			// the 3×3 block around the burrow.
			for (int row = slot.X - 1; row <= (slot.X + 1); row++)
			{
				for (int col = (slot.Y - 1); col <= (slot.Y + 1); col++)
				{
					if (row == slot.X && col == slot.Y)
					{
						continue;
					}

					TileSlot targetSlot = boardController.Board.SlotAtPosition<ITileSlot>(row, col) as TileSlot;
					// Skips positions that are off-board or hold no TileSlot, slots that refuse
					// burrow targeting, and slots on any conveyor belt.
					if (targetSlot != null && targetSlot.CanBeTargetedByBurrow() && !IsConveyorBeltSlot(targetSlot))
					{
						_targetSlots.Add(targetSlot);
						// Index within the 3×3 block, laid out as Y offset times 3 plus X offset.
						// For a burrow at X=4, Y=4 and a target at X=5, Y=3 this gives
						// (3-3)*3+(5-3)=2; the centre, 4, is never produced.
						_targetIndices.Add((targetSlot.Y - (slot.Y - 1)) * 3 + (targetSlot.X - (slot.X - 1)));
					}
				}
			}
		}

		private bool IsConveyorBeltSlot(TileSlot slot)
		{
			// Assumes the board is an AppPuzzleBoard and scans every belt on each call.
			var appPuzzleBoard = AppBoardControllerObject.Board as AppPuzzleBoard;
			var conveyorBeltEnumerator = appPuzzleBoard.conveyorBelts.GetEnumerator();
			while (conveyorBeltEnumerator.MoveNext())
			{
				if (conveyorBeltEnumerator.Current.Value.ContainsSlot(slot))
				{
					return true;
				}
			}
			return false;
		}

        public void TrapSlot(TileSlot slot)
        {
            TileSlotPropertyTrapped trappedProperty = slot.Property<TileSlotPropertyTrapped>(TileSlotPropertyType.Trapped);
            if (trappedProperty == null)
            {
                TileSlotPropertyTrappedMessage trappedPropertyMessage = new TileSlotPropertyTrappedMessage();
                trappedPropertyMessage.count = 1;

                // A missing Trapped property is built through the factory from a message with
                // count 1.
                TileSlotProperty newTrappedProperty = TileSlotPropertyFactory.TileSlotPropertyForProtobufMessage(TileSlotPropertyType.Trapped, trappedPropertyMessage);
                slot.AddProperty(TileSlotPropertyType.Trapped, newTrappedProperty);
            }
            else
            {
                trappedProperty.IncrementCount();
            }
        }
    }
}
