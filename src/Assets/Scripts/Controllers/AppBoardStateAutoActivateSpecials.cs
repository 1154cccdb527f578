/*
 * Fires auto-activating specials and armed firework pads. On entry it walks every slot that has a
 * tile. Special tiles whose special says AutoActivate apply their effect to that slot. Unchained
 * firework pads that are Armed apply their special and are then marked Fired. The update waits for
 * board animations, clears them, and goes to Removing if matched tiles are pending, otherwise to
 * BurrowReinforcing.
 */
using Belsavel.UI;
using UnityEngine;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	public class AppBoardStateAutoActivateSpecials : AppBoardStateBehaviour
	{
		public static readonly string stateName = "AutoActivateSpecials";
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var slots = Board.SlotWithTileEnumerator<TileSlot>();
			while (slots.MoveNext())
			{
				var slot = slots.Current;
				if (slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Special)
				{
					var specialProperty = slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpecial>();
					if (specialProperty.specialTile.AutoActivate())
					{
						specialProperty.specialTile.Apply(slot, AppBoardControllerObject, null);
					}
				}
                else if (slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.FireworkPad && !slot.properties.ContainsKey(TileSlotPropertyType.Chain))
                {                    
                    TilePrimaryPropertyFireworkPad padProperty = slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyFireworkPad>();
                    if (padProperty != null && padProperty.IsArmed())
                    {
                        padProperty.specialTile.Apply(slot, AppBoardControllerObject, null);
                        // Set after applying, so that this pad is recorded as Fired rather than
                        // Armed.
                        padProperty.SetState(FireworkPadState.Fired);
                    }
                }
            }
		}

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (AppBoardControllerObject.levelState.boardAnimations.Animating())
            {
                return;
            }

            AppBoardControllerObject.levelState.boardAnimations.Clear();

			// Pending matched tiles are handled by Removing before the burrow states run.
			if (AppBoardControllerObject.levelState.matchedTiles.Count > 0)
			{
				StateMachineUtils.TransitionToState(animator, AppBoardStateRemoving.stateName);
			}
			else
			{
				StateMachineUtils.TransitionToState(animator, AppBoardStateBurrowReinforcing.stateName);
			}
        }
    }
}
