/*
 * Runs the spread step that follows a settled move. On entry it works out which slots Spreadable
 * and SpreadablePlus tiles could take over and which layer-one SpreadablePlus tiles could grow. It
 * then chooses at most one spread of each kind and at most one growth, and plays them as a chain
 * of board animations. A chosen regular spread goes first: its jump converts the destination, and
 * its camera shake then starts the SpreadablePlus growth and spread, whose own jump and shake end
 * the chain. A kind is skipped when levelState says a tile of that kind was removed this turn, and
 * both flags are cleared once the choice is made. Candidate lists and chosen pairs live in fields
 * so the animation callbacks can read them after OnStateEnter returns, and the state moves on to
 * the end-game bonus state once the board animation list is idle.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Puzzle;
using UnityEngine;

namespace Belsavel.Game
{
    public class AppBoardStateSpread : AppBoardStateBehaviour
    {
        public static readonly string stateName = "Spread";

        // privates
        private const float JUMP_HEIGHT = 0.8f;
        /// <summary>
        /// Duration and magnitude shared by both camera shakes, the one after a regular spread
        /// lands and the one after a SpreadablePlus spread lands.
        /// </summary>
        private const float SHAKE_DURATION = 0.2f;
        private const float SHAKE_MAGNITUDE = 0.4f;

        /// <summary>
        /// Candidate regular spreads, rebuilt by GetSpreadableTileSlots and pruned in place by
        /// SelectAndApplySpread while it draws from them.
        /// </summary>
        private List<SpreadFromTo> _slotsSpreadFromTo = new List<SpreadFromTo>();
        /// <summary>
        /// Candidate SpreadablePlus spreads, rebuilt by GetSpreadablePlusTileSlots and pruned in
        /// place by SelectAndApplySpread.
        /// </summary>
        private List<SpreadFromTo> _slotsSpreadPlusFromTo = new List<SpreadFromTo>();
        /// <summary>
        /// Destinations already claimed during one gathering pass. Each pass clears it, so a slot
        /// appears at most once per list but can still appear in both lists.
        /// </summary>
        private HashSet<Belsavel.Puzzle.ITileSlot> _visitedSlots = new HashSet<ITileSlot>();

        /// <summary>
        /// Layer-one SpreadablePlus tiles that may grow. The next list holds the subset touching a
        /// layer-two SpreadablePlus tile, and growth draws from that subset first.
        /// </summary>
        private List<TileSlot> _layerOneSpreadPlus = new List<TileSlot>();
        private List<TileSlot> _highPriLayerOneSpreadPlus = new List<TileSlot>();

        /// <summary>
        /// The chosen spreads, where a null from means nothing was chosen. They are read again
        /// inside animation callbacks, after OnStateEnter has returned.
        /// </summary>
        private SpreadFromTo _spreadFromTo = default(SpreadFromTo);
        private SpreadFromTo _spreadPlusFromTo = default(SpreadFromTo);


        //===============================================================================================
        // AppBoardStateBehaviour
        //===============================================================================================

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // When post-settle actions are ignored nothing spreads or grows, and the
            // removed-this-turn flags are left untouched.
            if (AppBoardControllerObject.levelState.ignorePostSettleActions)
            {
                StateMachineUtils.TransitionToState(animator, AppBoardStateEndGameBonus.stateName);
            }
            else
            {
                // Both gathering steps run before resetSpreadState because they read the
                // removed-this-turn flags it clears. Gathering also happens before any conversion,
                // so a tile created by this turn's spread cannot grow this turn.
                FindSpreadablePlusToGrow();
                AttemptToAddSpreadable();

                resetSpreadState();
                // Called directly so that, when no animation was queued because there were no
                // candidates, the state leaves on the same frame.
                OnStateUpdate(animator, stateInfo, layerIndex);
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Stays in this state while any queued jump or shake is still playing.
            if (AppBoardControllerObject.levelState.boardAnimations.Animating())
            {
                return;
            }
            StateMachineUtils.TransitionToState(animator, AppBoardStateEndGameBonus.stateName);
        }


        //===============================================================================================
        // SpreadableHelper
        //===============================================================================================

        private bool IsSlotTossedByBoss(TileSlot targetSlot)
        {
            // Linear scan of the boss targets. Entries that are not a TileSlot become null through
            // the as cast and never match a real slot.
            for(int i = 0; i < AppBoardControllerObject.levelState.bossTargets.Count; i++)
            {
                if(AppBoardControllerObject.levelState.bossTargets[i] as TileSlot == targetSlot)
                {
                    return true;
                }
            }
            return false;            
        }

        /// <summary>
        /// Collects one from-to pair for each slot a Spreadable tile may take over. Sources in
        /// chained slots or targeted by the boss are skipped, and the tile property's
        /// CanSpreadFromTo decides each neighbor. The return value is the reused field, which the
        /// shown callers ignore.
        /// </summary>
        private List<SpreadFromTo> GetSpreadableTileSlots()
        {
            _slotsSpreadFromTo.Clear();
            _visitedSlots.Clear();

            SlotWithTileEnumerator<TileSlot> slotEnumerator = boardController.Board.SlotWithTileEnumerator<TileSlot>();
            while(slotEnumerator.MoveNext())
            {
                TileSlot currentTile = slotEnumerator.Current;
                if(currentTile.TileObject.PrimaryProperty.PropertyType() != TilePrimaryPropertyType.Spreadable)
                {
                    continue;
                }
                
                if(currentTile.properties.ContainsKey(TileSlotPropertyType.Chain))
                {
                    continue;
                }

                if(IsSlotTossedByBoss(currentTile) == true)
                {
                    continue;
                }

                TilePrimaryPropertySpreadable propertySpreadable = currentTile.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpreadable>();
                for(int j = 0; j < currentTile.Neighbors.Count; j++)
                {
                    TileSlot neighborSlot = (TileSlot)currentTile.Neighbors[j];
                    if(false == propertySpreadable.CanSpreadFromTo(currentTile, neighborSlot))
                    {
                        continue;
                    }

                    // A destination bordering two sources is kept only for the first source the
                    // enumerator reaches. For example, if A and B both border X, A→X is stored and
                    // B→X is dropped here.
                    if (_visitedSlots.Contains(neighborSlot as ITileSlot) == true)
                    {
                        continue;
                    }

                    _slotsSpreadFromTo.Add(new SpreadFromTo(currentTile, neighborSlot));
                    _visitedSlots.Add(neighborSlot);
                }
            }
            return _slotsSpreadFromTo;
        }

        /// <summary>
        /// Same pass as GetSpreadableTileSlots, but for SpreadablePlus sources, using their own
        /// CanSpreadFromTo and the shared visited set, which it clears first.
        /// </summary>
        private List<SpreadFromTo> GetSpreadablePlusTileSlots()
        {
            _slotsSpreadPlusFromTo.Clear();
            _visitedSlots.Clear();

            SlotWithTileEnumerator<TileSlot> slotEnumerator = boardController.Board.SlotWithTileEnumerator<TileSlot>();
            while(slotEnumerator.MoveNext())
            {
                TileSlot currentTile = slotEnumerator.Current;
                if(currentTile.TileObject.PrimaryProperty.PropertyType() != TilePrimaryPropertyType.SpreadablePlus)
                {
                    continue;
                }
                
                if(currentTile.properties.ContainsKey(TileSlotPropertyType.Chain))
                {
                    continue;
                }

                if(IsSlotTossedByBoss(currentTile) == true)
                {
                    continue;
                }
                
                TilePrimaryPropertySpreadablePlus propertySpreadable = currentTile.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpreadablePlus>();
                for(int j = 0; j < currentTile.Neighbors.Count; j++)
                {
                    TileSlot neighborSlot = (TileSlot)currentTile.Neighbors[j];
                    if(false == propertySpreadable.CanSpreadFromTo(currentTile, neighborSlot))
                    {
                        continue;
                    }

                    if (_visitedSlots.Contains(neighborSlot as ITileSlot) == true)
                    {
                        continue;
                    }

                    _slotsSpreadPlusFromTo.Add(new SpreadFromTo(currentTile, neighborSlot));
                    _visitedSlots.Add(neighborSlot);
                }
            }
            return _slotsSpreadPlusFromTo;
        }

        /// <summary>
        /// Fills both growth lists from unchained SpreadablePlus tiles that are not boss targets
        /// and whose current layer is 1.
        /// </summary>
        private void GetLayerOneSpreadPlusTile()
        {
            _layerOneSpreadPlus.Clear();
            _highPriLayerOneSpreadPlus.Clear();

            SlotWithTileEnumerator<TileSlot> slotEnumerator = boardController.Board.SlotWithTileEnumerator<TileSlot>();
            while(slotEnumerator.MoveNext())
            {
                TileSlot currentTile = slotEnumerator.Current;
                if(currentTile.TileObject.PrimaryProperty.PropertyType() != TilePrimaryPropertyType.SpreadablePlus)
                {
                    continue;
                }
                
                if(currentTile.properties.ContainsKey(TileSlotPropertyType.Chain))
                {
                    continue;
                }

                if(IsSlotTossedByBoss(currentTile) == true)
                {
                    continue;
                }

                TilePrimaryPropertySpreadablePlus propertySpreadable = currentTile.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpreadablePlus>();
                if(propertySpreadable.SpreadablePlusCurrentLayer() == 1)
                {
                    _layerOneSpreadPlus.Add(currentTile);

                    for(int j = 0; j < currentTile.Neighbors.Count; j++)
                    {
                        TileSlot neighborSlot = (TileSlot)currentTile.Neighbors[j];
                        // Empty neighbors are rejected first so TileObject is read only on slots
                        // holding a tile. Neighbors themselves are not filtered for chains or boss
                        // targets.
                        if(false == neighborSlot.HasTile() || neighborSlot.TileObject.PrimaryProperty.PropertyType() != TilePrimaryPropertyType.SpreadablePlus)
                        {
                            continue;
                        }

                        TilePrimaryPropertySpreadablePlus propertyShreadableNeighbor = neighborSlot.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpreadablePlus>();
                        if(propertyShreadableNeighbor.SpreadablePlusCurrentLayer() == 2)
                        {
                            _highPriLayerOneSpreadPlus.Add(currentTile);
                            // The break keeps a tile from being added once for every layer-two
                            // neighbor it has.
                            break;
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Fills both spread candidate lists, or empties a list when a tile of that kind was
        /// removed this turn, then picks the spreads and starts them.
        /// </summary>
        private void AttemptToAddSpreadable()
        {
            AppBoardLevelState levelState = AppBoardControllerObject.levelState;
        
            if (levelState.removedSpreadableThisTurn == false)
            {
                GetSpreadableTileSlots();
            }
            else
            {
                _slotsSpreadFromTo.Clear();
            }

            if (levelState.removedSpreadablePlusThisTurn == false)
            {
                GetSpreadablePlusTileSlots();
            }
            else
            {
                _slotsSpreadPlusFromTo.Clear();
            }

            SelectAndApplySpread();
        }

        /// <summary>
        /// Growth depends only on the SpreadablePlus removal flag, not on the regular Spreadable
        /// one.
        /// </summary>
        private void FindSpreadablePlusToGrow()
        {
            AppBoardLevelState levelState = AppBoardControllerObject.levelState;

            if(levelState.removedSpreadablePlusThisTurn == false)
            {
                GetLayerOneSpreadPlusTile();
            }
            else
            {
                _layerOneSpreadPlus.Clear();
                _highPriLayerOneSpreadPlus.Clear();
            }
        }

        /// <summary>
        /// Raises the layer of at most one tile, chosen at random from the high-priority list when
        /// it is non-empty, otherwise from all layer-one tiles. Random.Range with int bounds
        /// excludes the upper bound, so with Count above 0 the index is in range.
        /// </summary>
        private void GrowSpreadablePlus()
        {
            if(_highPriLayerOneSpreadPlus.Count > 0)
            {
                int randomIndex = Random.Range(0, _highPriLayerOneSpreadPlus.Count);
                TileSlot randomSlot = _highPriLayerOneSpreadPlus[randomIndex];
                TilePrimaryPropertySpreadablePlus randomTilePrimaryPropertySpreadablePlus = randomSlot.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpreadablePlus>();
                randomTilePrimaryPropertySpreadablePlus.IncrementLayer();
            }
            else if (_layerOneSpreadPlus.Count > 0)
            {
                int randomIndex = Random.Range(0, _layerOneSpreadPlus.Count);
                TileSlot randomSlot = _layerOneSpreadPlus[randomIndex];
                TilePrimaryPropertySpreadablePlus randomTilePrimaryPropertySpreadablePlus = randomSlot.TileObject.PrimaryPropertyForType<TilePrimaryPropertySpreadablePlus>();
                randomTilePrimaryPropertySpreadablePlus.IncrementLayer();
            }
        }

        /// <summary>
        /// Clears the removed-this-turn flags for the next turn.
        /// </summary>
        private void resetSpreadState()
        {
            AppBoardLevelState levelState = AppBoardControllerObject.levelState;
            levelState.removedSpreadableThisTurn = false;
            levelState.removedSpreadablePlusThisTurn = false;
        }

        /// <summary>
        /// Chooses at most one regular and one SpreadablePlus spread with different destinations,
        /// then starts the animation chain.
        /// </summary>
        private void SelectAndApplySpread()
        {
            _spreadFromTo.from = _spreadFromTo.to = null;
            _spreadPlusFromTo.from = _spreadPlusFromTo.to = null;

            // A lone SpreadablePlus candidate stays fixed when the regular spread has
            // alternatives, so the two cannot collide and the plus spread is not lost. Example:
            // plus [A→X], regular [B→X, C→Y]: the plus spread goes to X, B→X is removed whenever
            // it is drawn, and C→Y is chosen.
            if (_slotsSpreadPlusFromTo.Count == 1 && _slotsSpreadFromTo.Count > 1)
            {
                _spreadPlusFromTo = _slotsSpreadPlusFromTo[0];
                // Regular destinations are unique, so at most one entry is removed here, and with
                // two or more entries a pick is always made.
                while (_slotsSpreadFromTo.Count > 0)
                {
                    var index = Random.Range(0, _slotsSpreadFromTo.Count);
                    var slotFromTo = _slotsSpreadFromTo[index];
                    if (slotFromTo.to == _spreadPlusFromTo.to)
                    {
                        _slotsSpreadFromTo.RemoveAt(index);
                        continue;
                    }
                    else
                    {
                        _spreadFromTo = _slotsSpreadFromTo[index];
                        break;
                    }
                }
            }
            else
            {
                // In this branch the regular spread is drawn first, and plus candidates landing on
                // the same slot are discarded. Example: plus [A→X], regular [B→X]: B→X wins and no
                // plus spread happens. If no regular spread was chosen, the comparison is against
                // null.
                if (_slotsSpreadFromTo.Count > 0)
                {
                    int randomIndex = Random.Range(0, _slotsSpreadFromTo.Count);
                    _spreadFromTo = _slotsSpreadFromTo[randomIndex];
                }

                while (_slotsSpreadPlusFromTo.Count > 0)
                {
                    var index = Random.Range(0, _slotsSpreadPlusFromTo.Count);
                    if (_slotsSpreadPlusFromTo[index].to == _spreadFromTo.to)
                    {
                        _slotsSpreadPlusFromTo.RemoveAt(index);
                        continue;
                    }
                    else
                    {
                        _spreadPlusFromTo = _slotsSpreadPlusFromTo[index];
                        break;
                    }
                }
            }

            // True only when a regular spread was chosen. In that case the SpreadablePlus step
            // waits for the end of its shake; otherwise that step runs now.
            if (_spreadFromTo.from)
            {
                StartAnimationFromSpreadable(_spreadFromTo.from, _spreadFromTo.to);
            }
            else
            {
                GrowAndSpreadForSpreadablePlus();
            }
        }

        /// <summary>
        /// Queues a jump from the source to the destination. When it lands, the destination is
        /// converted and the shake that continues the chain is queued.
        /// </summary>
        private void StartAnimationFromSpreadable(TileSlot spreadingSlot, TileSlot destinationSlot)
        {
            BoardAnimationJump boardAnimJump = BoardAnimationJump.MakeObject(spreadingSlot.gameObject.transform.position, destinationSlot, "spreadable_material", false, false, JUMP_HEIGHT, 
                null, (GameObject gameObject) => 
                {
                    MakeSpreadingHappen(destinationSlot);
                    ShakeBoardSpreadable();
                });
            // Adding the jump to boardAnimations is what keeps OnStateUpdate waiting.
            AppBoardControllerObject.levelState.boardAnimations.Add(boardAnimJump);

            Singleton<Belsavel.Audio.AudioController>.Instance.PlaySFXNoOverlap("sfx_spreadable_spread.wav", 10);
        }

        /// <summary>
        /// Growth runs before the plus spread, and runs even when no plus spread was chosen.
        /// </summary>
        private void GrowAndSpreadForSpreadablePlus()
        {
            GrowSpreadablePlus();

            if (_spreadPlusFromTo.from)
            {
                ApplySpreadPlusAnimation(_spreadPlusFromTo.from, _spreadPlusFromTo.to);
            }
        }

        private void ApplySpreadPlusAnimation(TileSlot spreadingSlot, TileSlot destinationSlot)
        {
            BoardAnimationJump boardAnimJump = BoardAnimationJump.MakeObject(spreadingSlot.gameObject.transform.position, destinationSlot, "spreadable_plus1_material", false, false, JUMP_HEIGHT,
                null, (GameObject gameObject) => 
                {
                    MakeSpreadingPlusHappen(destinationSlot);
                    ShakeBoardSpreadablePlus();
                });
            AppBoardControllerObject.levelState.boardAnimations.Add(boardAnimJump);
               
            Singleton<Belsavel.Audio.AudioController>.Instance.PlaySFXNoOverlap("sfx_spreadable_plus_spread.wav", 10);
        }


        /// <summary>
        /// Destroys the destination's tile. If the slot is left empty, a falling Splitter tile is
        /// created there so a tile exists to convert, and whatever tile the slot then holds becomes
        /// Spreadable.
        /// </summary>
        private void MakeSpreadingHappen(TileSlot destinationSlot)
        {
            destinationSlot.DestroyTile(0, true, false, AppBoardControllerObject);
            if (destinationSlot.TileObject == null)
            {
                var tileMessage = new AppTileMessage();
                tileMessage.primary.SetProperty(TilePrimaryPropertyType.Splitter, new TilePrimaryPropertySplitterMessage());
                AppBoardControllerObject.Board.TileFactory.MakeFallingTileForSlot(tileMessage, destinationSlot, AppBoardControllerObject.Board.WorldPositionFromGamePosition(destinationSlot.X, destinationSlot.Y), AppBoardControllerObject.Board);
            }

            ReplaceTileWithSpreadable(destinationSlot.TileObject);
        }

        /// <summary>
        /// Same steps as MakeSpreadingHappen, but the tile becomes a layer-one SpreadablePlus.
        /// </summary>
        private void MakeSpreadingPlusHappen(TileSlot destinationSlot)
        {
            destinationSlot.DestroyTile(0, true, false, AppBoardControllerObject);
            if (destinationSlot.TileObject == null)
            {
                var tileMessage = new AppTileMessage();
                tileMessage.primary.SetProperty(TilePrimaryPropertyType.Splitter, new TilePrimaryPropertySplitterMessage());
                AppBoardControllerObject.Board.TileFactory.MakeFallingTileForSlot(tileMessage, destinationSlot, AppBoardControllerObject.Board.WorldPositionFromGamePosition(destinationSlot.X, destinationSlot.Y), AppBoardControllerObject.Board);
            }

            ReplaceTileWithSpreadablePlus(destinationSlot.TileObject);
        }

        private void ShakeBoardSpreadable()
        {
            // The shake's completion starts the SpreadablePlus step, so growth and the plus spread
            // wait until the regular spread has landed and the camera has settled.
            BoardAnimationShake boardAnimShake = BoardAnimationShake.MakeObject(Camera.main.gameObject, SHAKE_DURATION, SHAKE_MAGNITUDE, (GameObject gameObject) =>
            {
                GrowAndSpreadForSpreadablePlus();
            });
            AppBoardControllerObject.levelState.boardAnimations.Add(boardAnimShake);
        }

        private void ShakeBoardSpreadablePlus()
        {
            // No callback is passed, so this shake ends the chain.
            BoardAnimationShake boardAnimShake = BoardAnimationShake.MakeObject(Camera.main.gameObject, SHAKE_DURATION, SHAKE_MAGNITUDE, null);
            AppBoardControllerObject.levelState.boardAnimations.Add(boardAnimShake);
        }

        /// <summary>
        /// Replaces the tile's primary property with a fresh Spreadable built from a default
        /// message, then adds one to the recipe count for that property.
        /// </summary>
        private void ReplaceTileWithSpreadable(Tile tileToReplace)
        {
            TilePrimaryPropertySpreadableMessage spreadableTilePropertyMessage = new TilePrimaryPropertySpreadableMessage();
            ITilePrimaryProperty spreadableProperty = new TilePrimaryPropertySpreadable();
            spreadableProperty.SetupWithMessage(spreadableTilePropertyMessage);
            tileToReplace.PrimaryProperty = spreadableProperty;

            AppBoardControllerObject.AddToRecipe(spreadableProperty.RecipeAmountMessage, 1);
        }

        private void ReplaceTileWithSpreadablePlus(Tile tileToReplace)
        {
            TilePrimaryPropertySpreadablePlusMessage spreadablePlusTilePropertyMessage = new TilePrimaryPropertySpreadablePlusMessage();
            // New SpreadablePlus tiles always start at layer 1.
            spreadablePlusTilePropertyMessage.layer = 1;
            ITilePrimaryProperty spreadablePlusProperty = new TilePrimaryPropertySpreadablePlus();
            spreadablePlusProperty.SetupWithMessage(spreadablePlusTilePropertyMessage);
            tileToReplace.PrimaryProperty = spreadablePlusProperty;

            AppBoardControllerObject.AddToRecipe(spreadablePlusProperty.RecipeAmountMessage, 1);
        }

        /// <summary>
        /// A value type, so picks taken from the lists are copies. An instance whose from is null
        /// means no spread.
        /// </summary>
        private struct SpreadFromTo
        {
            public TileSlot from;
            public TileSlot to;

            public SpreadFromTo(TileSlot from_, TileSlot to_)
            {
                from = from_;
                to = to_;
            }
        }
    }
}
