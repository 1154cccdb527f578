/*
 * Removes damaged burrows and moves their critters to other burrows. On entry, unchained Damaged
 * burrows become Destroyed and are gathered into one matched-tiles group. Available burrows are
 * sorted by ascending Priority. Each destroyed burrow claims one available burrow, stores that
 * burrow's eligible 3×3 neighbour indices as its SpreadIndices, and queues a critter animation
 * between the two slots. A destroyed burrow that finds none left gets a collectionAmount of 1
 * instead. After animations end, every claimed burrow becomes Targeted, which BurrowReinforcing
 * later collects, and the machine moves to Removing if matches are pending, otherwise to
 * Splitting.
 */
using UnityEngine;
using System.Collections.Generic;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	public class AppBoardStateBurrowRemoving : AppBoardStateBehaviour
	{
		public static readonly string stateName = "BurrowRemoving";
		MatchedTiles _matchedTiles;
		List<TileSlot> _destroyedSlots = new List<TileSlot>();
		List<TileSlot> _availableSlots = new List<TileSlot>();
		List<TilePrimaryPropertyBurrow> _destinationBurrows = new List<TilePrimaryPropertyBurrow>();
		/// <summary>
		/// Scratch 3×3 indices for the burrow being processed; copied out before reuse.
		/// </summary>
		List<int> _targetIndices = new List<int>();

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			RemoveAndTargetBurrows();
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (AppBoardControllerObject.levelState.boardAnimations.Animating())
			{
				return;
			}

			for (int i = 0; i < _destinationBurrows.Count; i++)
			{
				_destinationBurrows[i].State = BurrowState.Targeted;
			}

			if (AppBoardControllerObject.levelState.matchedTiles.Count > 0)
			{
				StateMachineUtils.TransitionToState(animator, AppBoardStateRemoving.stateName);
			}
			else
			{
				StateMachineUtils.TransitionToState(animator, AppBoardStateSplitting.stateName);
			}
		}

		// Burrow Removing Methods

		private void RemoveAndTargetBurrows()
		{
			// Clear out existing references
			_matchedTiles = MatchedTiles.Registry.Fetch();
			_destroyedSlots.Clear();
			_availableSlots.Clear();
			_destinationBurrows.Clear();

			// Get destroyed and available burrows on board
			var slots = boardController.Board.SlotWithTileEnumerator<TileSlot>();
			while (slots.MoveNext())
			{
				var slot = slots.Current;
				if (slot.properties.ContainsKey(TileSlotPropertyType.Chain))
				{
					continue;
				}

				if (slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Burrow)
				{
					TilePrimaryPropertyBurrow burrowProperty = slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyBurrow>();
					if (burrowProperty.State == BurrowState.Damaged)
					{
						// The state flips to Destroyed immediately, so the match group and later
						// scans see it as destroyed.
						slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyBurrow>().State = BurrowState.Destroyed;
						_destroyedSlots.Add(slot);
					}
					else if (burrowProperty.State == BurrowState.Available)
					{
						_availableSlots.Add(slot);
					}
				}
			}

			// Sort slots from lowest to highest priority
			_availableSlots.Sort(CompareByPriority);

			// Target slots with critters
			for (int i = 0; i < _destroyedSlots.Count; i++)
			{
				// Destination burrows are handed out one per destroyed burrow until the available
				// list runs out.
				if (_availableSlots.Count > 0)
				{
					TileSlot nextMostHighPrioritySlot = GetNextHighestPrioritySlot(_availableSlots);
					RefreshSurroundingTargetSlots(nextMostHighPrioritySlot);

					// Update burrow property
					TilePrimaryPropertyBurrow nextMostHighPriorityBurrow = nextMostHighPrioritySlot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyBurrow>();
					nextMostHighPriorityBurrow.SpreadIndices = new List<int>(_targetIndices);
					// The switch to Targeted is deferred until the critter animations finish in
					// OnStateUpdate.
					_destinationBurrows.Add(nextMostHighPriorityBurrow);

					var boardAnimation = BoardAnimationCritter.MakeObject(_destroyedSlots[i], nextMostHighPrioritySlot);
					AppBoardControllerObject.levelState.boardAnimations.Add(boardAnimation);
				}
				else
				{
					// With no destination left, this burrow gets a collectionAmount of 1 instead
					// of a critter move.
					_destroyedSlots[i].TileObject.PrimaryPropertyForType<TilePrimaryPropertyBurrow>().collectionAmount = 1;
				}

				// Every destroyed burrow joins the match group, whether or not its critter found a
				// destination.
				_matchedTiles.TileSlots.Add(_destroyedSlots[i]);
			}

			// Provide info for matched destroyed burrows
			if (_matchedTiles.TileSlots.Count > 0) 
			{
				// Replaces any pending matched tiles with this single group, but only when at
				// least one burrow was destroyed.
				AppBoardControllerObject.levelState.matchedTiles.Clear();
				AppBoardControllerObject.levelState.matchedTiles.Add(_matchedTiles);
			}
		}

		private void RefreshSurroundingTargetSlots(TileSlot slot)
		{
			_targetIndices.Clear();

			for (int row = slot.X - 1; row <= (slot.X + 1); row++)
			{
				for (int col = (slot.Y - 1); col <= (slot.Y + 1); col++)
				{
					if (row == slot.X && col == slot.Y)
					{
						continue;
					}

					TileSlot targetSlot = boardController.Board.SlotAtPosition<ITileSlot>(row, col) as TileSlot;
					if (targetSlot != null && targetSlot.CanBeTargetedByBurrow() && !IsConveyorBeltSlot(targetSlot))
					{
						// Same 0–8 layout as in BurrowReinforcing; here only the indices are kept
						// and no slot is trapped yet.
						_targetIndices.Add((targetSlot.Y - (slot.Y - 1)) * 3 + (targetSlot.X - (slot.X - 1)));
					}
				}
			}
		}

		private bool IsConveyorBeltSlot(TileSlot slot)
		{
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

		private TileSlot GetNextHighestPrioritySlot(List<TileSlot> slots)
		{
			TileSlot nextMostHighPrioritySlot = null;
			if (slots.Count > 0)
			{
				int index = slots.Count - 1; //Available slots sorted from lowest to highest priority.
				nextMostHighPrioritySlot = slots[index];

                if (nextMostHighPrioritySlot != null)
                {
                    TilePrimaryPropertyBurrow burrowProperty = nextMostHighPrioritySlot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyBurrow>();
                    // When the top entry's priority is 0, a random entry is taken instead; with
                    // three available burrows, Random.Range(0, 3) picks index 0, 1 or 2.
                    if (burrowProperty.Priority == 0)
                    {
                        index = Random.Range(0, slots.Count);
                        nextMostHighPrioritySlot = slots[index];
                    }
                    // Removing the chosen slot keeps two destroyed burrows from claiming the same
                    // destination.
                    slots.RemoveAt(index);
                }
			}
			return nextMostHighPrioritySlot;
		}
		
		/// <summary>
		/// Returns 1, -1 or 0 by comparing Priority, giving ascending order.
		/// </summary>
		private int CompareByPriority(TileSlot a, TileSlot b)
		{
			TilePrimaryPropertyBurrow t1 = a.TileObject.PrimaryPropertyForType<TilePrimaryPropertyBurrow>();
			TilePrimaryPropertyBurrow t2 = b.TileObject.PrimaryPropertyForType<TilePrimaryPropertyBurrow>();

			if (t1.Priority > t2.Priority)
			{
				return 1;
			}
			else if (t1.Priority < t2.Priority)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
	}
}
