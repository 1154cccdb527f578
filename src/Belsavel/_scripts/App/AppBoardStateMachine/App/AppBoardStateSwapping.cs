/*
 * Carries out a player's swap of two tiles and decides what follows. On entry the tiles exchange
 * slots and start moving. OnStateUpdate then waits for both tiles to settle and checks the swap.
 * It either hands over to the special-swap or matching state, or swaps the tiles back and returns
 * to idle. The swapped slots are read from the controller and cleared there on entry, and are
 * stored again only when the swap stands, for the next state to use.
 */
using Belsavel.Core;
using Belsavel.Puzzle;
using UnityEngine;


namespace Belsavel.Game
{
    public class AppBoardStateSwapping : AppBoardStateBehaviour
    {
        /// <summary>
        /// Idle marks a finished swap. The other values are the phases OnStateUpdate steps through
        /// in order: SwappingTo, CheckingSwap, then SwappingBack if the swap is undone.
        /// </summary>
        private enum SwapState
        {
            Idle,
            SwappingTo,
            CheckingSwap,
            SwappingBack,
        }
        public static readonly string stateName = "Swapping";
        public static readonly string autoPlayStateTrigger = "AutoPlaySwapping";

        public const string SFX_VALID_SWAP = "sfx_swap_valid.wav";
        public const string SFX_INVALID_SWAP = "sfx_swap_invalid.wav";

        private SwapState _swapState;
        /// <summary>
        /// The two slots are held for the life of the state and released in OnStateExit.
        /// </summary>
        [SerializeField]
        private TileSlot _tileSlot1;
        [SerializeField]
        private TileSlot _tileSlot2;


        //===============================================================================================
        // AppBoardStateBehaviour
        //===============================================================================================

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _tileSlot1 = AppBoardControllerObject.levelState.slot1Swapped;
            _tileSlot2 = AppBoardControllerObject.levelState.slot2Swapped;
            SwapTiles();
            // Cleared here so an undone swap leaves no pair behind; a swap that stands writes the
            // pair back before leaving.
            AppBoardControllerObject.ClearSwappedSlots();
            _swapState = SwapState.SwappingTo;
        }

        /// <summary>
        /// Assigns each tile to the other's slot and marks both as Swapping. Calling it a second
        /// time reverses the swap.
        /// </summary>
        private void SwapTiles()
        {
            Tile tile1 = _tileSlot1.TileObject;
            Tile tile2 = _tileSlot2.TileObject;
            tile1.AssignSlot(_tileSlot2);
            tile2.AssignSlot(_tileSlot1);
            tile1.TileState = Tile.State.Swapping;
            tile2.TileState = Tile.State.Swapping;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            switch (_swapState)
            {
                case SwapState.SwappingTo:
                    // Both tiles must have finished moving; the check repeats every update until
                    // they have.
                    if (_tileSlot1.TileObject.TileState == Tile.State.Idle && _tileSlot2.TileObject.TileState == Tile.State.Idle)
                    {
                        _swapState = SwapState.CheckingSwap;
                    }
                    break;
                case SwapState.CheckingSwap:
                {
                    bool tutorialFreeSwap = false;
                    // Free moves skip every check: the swap stays, no move is counted and no
                    // matching state is entered.
                    if (AppBoardControllerObject.freeMove || tutorialFreeSwap)
                    {
                        _swapState = SwapState.Idle;
                        StateMachineUtils.TransitionToState(animator, AppBoardStateIdle.stateName);
                        break;
                    }

                    string newStateName = null;

                    // Special swaps take precedence. If a special type is reported but the factory
                    // returns null, the ordinary match check is not tried and the swap is undone.
                    SpecialSwapType sweapType = _tileSlot1.SwapSpecialEffectWithSlot(_tileSlot2);
                    if (sweapType != SpecialSwapType.None)
                    {
                        var specialSwap = SpecialSwapFactory.MakeSpecialSwap(sweapType);
                        if (specialSwap != null)
                        {
                            AppBoardControllerObject.levelState.specialSwap = specialSwap;
                            newStateName = AppBoardStateSpecialSwap.stateName;
                        }
                    }
                    else if (CheckLegalSwap(_tileSlot1, _tileSlot2))
                    {
                        // Only an ordinary legal match counts a move in this state.
                        AppBoardControllerObject.UpdateGameWithMoveMade();
                        newStateName = AppBoardStateMatching.stateName;
                        Singleton<Belsavel.Audio.AudioController>.Instance.PlaySFX(SFX_VALID_SWAP);

                    }

                    if (newStateName != null)
                    {
                        _swapState = SwapState.Idle;
                        // The pair is stored again because it was cleared on entry, and the
                        // suggested match is dropped since the board has changed.
                        AppBoardControllerObject.SetSwappedSlots(_tileSlot1, _tileSlot2);
                        AppBoardControllerObject.levelState.suggestedMatch = null;
                        StateMachineUtils.TransitionToState(animator, newStateName);
                    }
                    else
                    {
                        // Nothing followed from the swap, so the tiles move back and the invalid
                        // sound waits until they settle.
                        SwapTiles();
                        _swapState = SwapState.SwappingBack;
                    }

                    break;
                }
                case SwapState.SwappingBack:
                {
                    if (_tileSlot1.TileObject.TileState == Tile.State.Idle && _tileSlot2.TileObject.TileState == Tile.State.Idle)
                    {
                        _swapState = SwapState.Idle;
                        Singleton<Belsavel.Audio.AudioController>.Instance.PlaySFX(SFX_INVALID_SWAP);
                        StateMachineUtils.TransitionToState(animator, AppBoardStateIdle.stateName);

                    }
                    break;
                }
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // Runs on every exit, whether the swap stood or was undone.
            TutorialAction.OnSwapMade();
            _tileSlot1 = null;
            _tileSlot2 = null;
        }


        //===============================================================================================
        // Privates
        //===============================================================================================

        private bool CheckLegalSwap(TileSlot slot1, TileSlot slot2)
        {
            // A swap is legal when either slot now completes at least three tiles. Slot2 is
            // searched only when slot1's search falls short.
            MatchedTiles matchedTiles = MatchedTiles.Registry.Fetch();
            Board.MatchFinder.FindMatchForTileSlot(slot1, matchedTiles);
            if (matchedTiles.TileSlots.Count >= 3)
            {
                return true;
            }
            Board.MatchFinder.FindMatchForTileSlot(slot2, matchedTiles);
            if (matchedTiles.TileSlots.Count >= 3)
            {
                return true;
            }
            return false;
        }
    }
}
