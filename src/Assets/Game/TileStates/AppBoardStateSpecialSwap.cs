/*
 * Carries out a swap between two special tiles as a single move. On entering, it plays an
 * activation sound chosen by the pending swap type and applies the swap to get a match. It then
 * adds both swapped slots to that match, queues it on the level state and clears the pending swap.
 * Special tiles whose own effect the combination already covers have that effect turned off, and
 * the move is recorded. Updates then wait for the shared board animations to end, clear them and
 * hand control back to the matching state.
 */
using Belsavel.Puzzle;
using Belsavel.Core;
using Belsavel.Audio;

namespace Belsavel.Game
{
    public class AppBoardStateSpecialSwap : AppBoardStateBehaviour
    {
        public static readonly string stateName = "SpecialSwap";
        
        override public void OnStateEnter(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Slots and tiles are read before Apply runs, so tile1 and tile2 keep referring to the
            // swapped tiles even if Apply changes what the slots hold.
            TileSlot slot1 = AppBoardControllerObject.levelState.slot1Swapped;
            TileSlot slot2 = AppBoardControllerObject.levelState.slot2Swapped;
            Tile tile1 = slot1.TileObject;
            Tile tile2 = slot2.TileObject;
            
            // The type is captured before specialSwap is set to null below, because
            // SetShouldNotApply still needs it after that.
            SpecialSwapType type = AppBoardControllerObject.levelState.specialSwap.Type();

            switch (type)
            {
                case SpecialSwapType.TypeDestroyer:
                    AudioController.Instance.PlaySFX( "sfx_piece_typedestroyer_activate.wav");
                    break;
                default:
                    AudioController.Instance.PlaySFX( "sfx_specialpiece_activate.wav");
                    break;
            }
            
            // create match for the two parents the special tiles came from
            MatchedTiles matchInfo = AppBoardControllerObject.levelState.specialSwap.Apply(AppBoardControllerObject);
            // Both swapped slots join the match returned by Apply, so they are processed together
            // with everything else in that match.
            matchInfo.TileSlots.Add(slot1);
            matchInfo.TileSlots.Add(slot2);
            AppBoardControllerObject.levelState.matchedTiles.Add(matchInfo);
            // Cleared so the pending swap cannot be applied a second time.
            AppBoardControllerObject.levelState.specialSwap = null;

            // since matching with each other could take care of the game state, turn application back off if we need to
            if (tile1.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Special)
            {
                SetShouldNotApply(tile1, type);
            }
            if (tile2.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Special)
            {
                SetShouldNotApply(tile2, type);
            }
            
            AppBoardControllerObject.UpdateGameWithMoveMade();
        }
        
        /// <summary>
        /// A TypeDestroyer tile always has its own effect turned off. A row, column or cross
        /// blaster only has it turned off when the swap type is one of the four
        /// blaster-with-blaster combinations. Every other pairing is left unchanged; for example, a
        /// row blaster in a TypeDestroyer swap keeps its own effect.
        /// </summary>
        private void SetShouldNotApply(Tile tile, SpecialSwapType swapType)
        {
            var specialProperty = tile.PrimaryPropertyForType<TilePrimaryPropertySpecial>();
            
            switch (specialProperty.specialTile.Type)
            {
                case SpecialTileType.TypeDestroyer:
                    specialProperty.specialTile.shouldNotApply = true;
                    break;
                case SpecialTileType.RowBlaster:
                case SpecialTileType.ColumnBlaster:
                case SpecialTileType.CrossBlaster:
                    switch (swapType)
                    {
                        case SpecialSwapType.TwoLineBlasters:
                        case SpecialSwapType.RowBlasterPlusCrossBlaster:
                        case SpecialSwapType.ColumnBlasterPlusCrossBlaster:
                        case SpecialSwapType.TwoCrossBlasters:
                            specialProperty.specialTile.shouldNotApply = true;
                            break;
                    }
                    break;
            }
        }

        override public void OnStateUpdate(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (AppBoardControllerObject.levelState.boardAnimations.Animating())
            { 
                return;
            }

            // The list is cleared only after every animation has finished, so the matching state
            // starts with no leftover animations.
            AppBoardControllerObject.levelState.boardAnimations.Clear();

            // put back into match
            StateMachineUtils.TransitionToState(animator, AppBoardStateMatching.stateName);
        }
    }
}
