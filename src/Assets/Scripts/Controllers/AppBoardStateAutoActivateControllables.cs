/*
 * Arms firework pads when every control tile on the board is on. On entry it sorts tiles into
 * control slots and controllable slots. If either list is empty it goes straight to
 * AutoActivateSpecials. If all controls are on, each unchained firework pad that reports ready is
 * set to Armed and gets a launch animation queued. The update waits for board animations, clears
 * them, and moves to AutoActivateSpecials, where armed pads fire.
 */
using UnityEngine;
using System.Collections.Generic;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	public class AppBoardStateAutoActivateControllables : AppBoardStateBehaviour
	{
		public static readonly string stateName = "AutoActivateControllables";
		/// <summary>
		/// Both lists are fields reused on every entry and are cleared at the start of
		/// OnStateEnter.
		/// </summary>
		List<TileSlot> _controlTileSlots = new List<TileSlot>();
		List<TileSlot> _controllableTileSlots = new List<TileSlot>();

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			_controllableTileSlots.Clear();
			_controlTileSlots.Clear();

			var slots = Board.SlotWithTileEnumerator<TileSlot>();
			TileSlot slot;
			while (slots.MoveNext())
			{
				slot = slots.Current;
				// A Control tile is never also listed as controllable, because of the else branch
				// below.
				if (slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Control)
				{
					_controlTileSlots.Add(slot);
				}
                else if (slot.TileObject.PrimaryProperty.Controllable())
                {
                    _controllableTileSlots.Add(slot);
                }
			}

			// Only proceed if there are controllables and controls on the board
			if (_controllableTileSlots.Count == 0 || _controlTileSlots.Count == 0)
			{
                // With no controllables or no controls there is nothing to switch, so the state is
                // skipped.
                StateMachineUtils.TransitionToState(animator, AppBoardStateAutoActivateSpecials.stateName);
				return;
			}

			bool allOn = true;
			for (int i = 0; i < _controlTileSlots.Count; i++)
			{
				TilePrimaryPropertyControl control = _controlTileSlots[i].TileObject.PrimaryPropertyForType<TilePrimaryPropertyControl>();
				// A single control that is off leaves every pad untouched.
				if (control.IsOn() == false)
				{
					allOn = false;
					break;
				}
			}

			// If all controls are on then all controllables are on too
			if (allOn)
			{
				// Runs from last to first; nothing is removed from the list, so this only sets the
				// order in which animations are queued.
				for (int i = _controllableTileSlots.Count - 1; i >= 0; i--)
				{
					TileSlot controllableSlot = _controllableTileSlots[i];
					// Only firework pads without a Chain slot property are armed; other
					// controllable types are left alone here.
					if (controllableSlot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.FireworkPad && !controllableSlot.properties.ContainsKey(TileSlotPropertyType.Chain))
					{                                        
						TilePrimaryPropertyFireworkPad padProperty = controllableSlot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyFireworkPad>();
                        if (padProperty != null && padProperty.IsReady())
                        {
                            padProperty.SetState(FireworkPadState.Armed);
                            var animatedLaunch = BoardAnimationFireworkPad.MakeObject();
                            AppBoardControllerObject.levelState.boardAnimations.Add(animatedLaunch);
                        }
					}
				}
			}
		}

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
			// Waits here frame by frame until every queued launch animation has finished.
			if (AppBoardControllerObject.levelState.boardAnimations.Animating())
			{
				return;
			}
            AppBoardControllerObject.levelState.boardAnimations.Clear();
            StateMachineUtils.TransitionToState(animator, AppBoardStateAutoActivateSpecials.stateName);
        }
    }
}
