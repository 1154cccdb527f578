/*
 * Three Animator state behaviours drive a match-3 board, and they share the controller's
 * levelState and move between states through StateMachineUtils.TransitionToState. Idle listens for
 * touch swaps and shows hints. From Idle the board goes to Swapping, Reshuffling, Removing or the
 * end-game bonus, and its first entry goes to Matching. Falling moves tiles straight down, then
 * diagonally, then spawns new tiles at the precomputed entrances, and hands over to Matching once
 * nothing moves or animates. The end-game bonus turns leftover moves into random Jellyfish or
 * Parrot specials. It then puts every tile that reports TileTriggeredByEndGameBonus into
 * levelState.matchedTiles and goes to Removing, or goes to Idle when there are none.
 */
namespace Belsavel.Game
{
    using System;
    using System.Collections.Generic;
    using Belsavel.Audio;
    using Belsavel.Core;
    using Belsavel.Event;
    using Belsavel.InputHandling;
    using Belsavel.Puzzle;
    using UnityEngine;

    /// <summary>
    /// Runs only while the goal is reached. Each batch waits for the previous batch's animations to
    /// finish, and the bonus runs until no moves remain or too few candidate tiles are left.
    /// </summary>
    public class AppBoardStateEndGameBonus : AppBoardStateBehaviour
    {
        public static readonly string stateName = "EndGameBonus";
        /// <summary>
        /// Seconds counted up by Time.deltaTime. Starting it at -_initialDelay adds that delay:
        /// with 1 and 0.4, the first batch comes after 1.4 seconds of updates.
        /// </summary>
        private float _waitTime;
        private float _initialDelay = 1f;
        private bool _hasStartedBackgroundMusic = false;
        /// <summary>
        /// Set once a bonus animation is queued. OnStateUpdate then does nothing until
        /// levelState.boardAnimations stops animating.
        /// </summary>
        private bool _waitingForAnimations;
        /// <summary>
        /// Used both as the gap between batches and as the per-tile stagger, so the tile at index 2
        /// starts its animation 0.8 seconds after the first.
        /// </summary>
        private float _bonusCreationInterval = 0.4f;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Restarts the delay on every entry, because fields keep their values from earlier
            // entries.
            this._waitTime = -this._initialDelay;
            if (!this.AppBoardControllerObject.ReachedGoal())
            {
                StateMachineUtils.TransitionToState(animator, AppBoardStateIdle.stateName);
            }
            else if (this.AppBoardControllerObject.EndGameBonusDisabled())
            {
                // With the bonus disabled, no specials are created and the tiles already on the
                // board are triggered at once.
                this.TriggerAllSpecials(animator);
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Blocks the next batch until every queued bonus animation has finished.
            if (this._waitingForAnimations)
            {
                if (this.AppBoardControllerObject.levelState.boardAnimations.Animating())
                {
                    return;
                }
                this._waitingForAnimations = false;
            }
            // Once no moves remain, the specials created so far are triggered instead of making
            // more.
            if (this.AppBoardControllerObject.CanStillMakeMoves())
            {
                if (!this._hasStartedBackgroundMusic)
                {
                    this._hasStartedBackgroundMusic = true;
                    // Started once per bonus phase. The flag is cleared again only when
                    // TriggerAllSpecials finds nothing to trigger.
                    Singleton<AudioController>.Instance.PlayBGMusic("bg_level_bonus.wav", true);
                }
                this._waitTime += Time.deltaTime;
                if (this._waitTime >= this._bonusCreationInterval)
                {
                    // The first time the timer elapses, the flavour popup is shown and the timer
                    // is pushed back to -1. Specials then start 1.4 seconds later. Once the popup
                    // has been shown, each elapsed interval resets the timer to 0 and creates a
                    // batch.
                    if (Singleton<AppGameController>.Instance.HasShownFlavorTextPopup("EndGameTextFrozenFrenzy"))
                    {
                        this._waitTime = 0f;
                    }
                    else
                    {
                        this._waitTime = -this._initialDelay;
                        Singleton<AppGameController>.Instance.ShowFlavorTextPopup("EndGameTextFrozenFrenzy", true);
                        return;
                    }
                    // Candidates are colored tiles that are neither chained nor trapped.
                    List<TileSlot> list = new List<TileSlot>();
                    SlotWithTileEnumerator<TileSlot> enumerator = this.AppBoardControllerObject.Board.SlotWithTileEnumerator<TileSlot>();
                    while (enumerator.MoveNext())
                    {
                        TileSlot current = enumerator.Current;
                        if (current.TileObject.PrimaryProperty.PropertyType() != TilePrimaryPropertyType.Colored)
                        {
                            continue;
                        }
                        if (current.properties.ContainsKey(TileSlotPropertyType.Chain))
                        {
                            continue;
                        }
                        if (current.properties.ContainsKey(TileSlotPropertyType.Trapped))
                        {
                            continue;
                        }
                        list.Add(current);
                    }
                    // Shuffling makes the first MovesLeft entries a random choice of tiles.
                    list.Shuffle<TileSlot>();
                    // Converts at most one tile per remaining move. With 10 candidates and 3 moves
                    // left, three animations are queued, with delays 0, 0.4 and 0.8.
                    for (int i = 0; i < Mathf.Min(list.Count, this.AppBoardControllerObject.MovesLeft()); i++)
                    {
                        // Random.value is in [0,1], so each special type has an even chance.
                        SpecialTileType type = (UnityEngine.Random.value >= 0.5f) ? SpecialTileType.Jellyfish : SpecialTileType.Parrot;
                        BoardAnimationEndGameBonus bonus = BoardAnimationEndGameBonus.MakeObject(list[i], type, (float) (i * this._bonusCreationInterval), this.AppBoardControllerObject);
                        this.AppBoardControllerObject.levelState.boardAnimations.Add(bonus);
                        // Set only inside the loop, so when no tile was converted the next
                        // interval is not blocked.
                        this._waitingForAnimations = true;
                    }
                    // With one candidate or none, the board is handed to Removing or Idle in this
                    // same update.
                    if (list.Count <= 1)
                    {
                        this.TriggerAllSpecials(animator);
                    }
                }
            }
            else
            {
                this.TriggerAllSpecials(animator);
            }
        }

        /// <summary>
        /// Collects every slot whose tile reports TileTriggeredByEndGameBonus into one MatchedTiles
        /// taken from MatchedTiles.Registry. Returns true when it moved to Removing, and false when
        /// there was nothing to trigger and it went to Idle.
        /// </summary>
        private bool TriggerAllSpecials(Animator animator)
        {
            MatchedTiles tiles = MatchedTiles.Registry.Fetch();
            SlotWithTileEnumerator<TileSlot> enumerator = this.AppBoardControllerObject.Board.SlotWithTileEnumerator<TileSlot>();
            while (enumerator.MoveNext())
            {
                if (!enumerator.Current.TileTriggeredByEndGameBonus())
                {
                    continue;
                }
                tiles.TileSlots.Add(enumerator.Current);
            }
            // Nothing left to trigger: the bonus phase ends, and the music flag is cleared so a
            // later bonus phase starts the music again.
            if (tiles.TileSlots.Count == 0)
            {
                StateMachineUtils.TransitionToState(animator, AppBoardStateIdle.stateName);
                this._hasStartedBackgroundMusic = false;
                return false;
            }
            // Queued on levelState.matchedTiles, the same list Idle checks before it moves to
            // Removing.
            this.AppBoardControllerObject.levelState.matchedTiles.Add(tiles);
            StateMachineUtils.TransitionToState(animator, AppBoardStateRemoving.stateName);
            return true;
        }
    }
}

namespace Belsavel.Game
{
    using Belsavel.Core;
    using Belsavel.Event;
    using Belsavel.Puzzle;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Belsavel.Audio;
    using UnityEngine;

    /// <summary>
    /// Every update runs a straight-down pass, then a diagonal pass, then fills empty entrances.
    /// Each pass's result is combined so the state stays here while anything falls, lands or
    /// spawns.
    /// </summary>
    public class AppBoardStateFalling : AppBoardStateBehaviour
    {
        public static readonly string stateName = "Falling";
        /// <summary>
        /// Seconds a tile's landingTime counts down after its landing particle is spawned. While it
        /// runs, UpdateBoard reports that the board is still updating.
        /// </summary>
        private static float _LANDING_TIME = 1f;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Entrances are recomputed on each entry before any tile moves, and every tile's fall
            // speed is reset.
            this.FindEntrances();
            SlotWithTileEnumerator<TileSlot> enumerator = this.Board.SlotWithTileEnumerator<TileSlot>();
            while (enumerator.MoveNext())
            {
                Tile tileObject = enumerator.Current.TileObject;
                tileObject.ResetSpeed();
            }
        }

        /// <summary>
        /// Trims the object pool for each normal-tile prefab name in AppConstants, passing 5 for
        /// each.
        /// </summary>
        public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            TileToPrefabMapMessage tilePrefabs = Singleton<AppConstants>.Instance.TilePrefabs;
            using (Dictionary<int, string>.Enumerator enumerator = tilePrefabs.normalTiles.data.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<int, string> current = enumerator.Current;
                    Singleton<ObjectPool>.Instance.Trim(current.Value, 5);
                }
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // Each UpdateBoard call and UpdateEntrances always run, because the bool operator |=
            // evaluates its right side even when updating is already true. Straight falls are
            // tried before diagonal ones.
            bool updating = this.UpdateBoard(new NextSlotForTileInSlot(this.NextSlotForTileInSlotWithoutDiagonal));
            updating |= this.UpdateBoard(new NextSlotForTileInSlot(this.NextSlotForTileInSlotWithDiagonal));
            updating |= this.UpdateEntrances();
            // Only a frame where no tile fell, landed, moved or spawned lets the board go to
            // Matching.
            if (!updating)
            {
                StateMachineUtils.TransitionToState(animator, AppBoardStateMatching.stateName);
            }
        }

        /// <summary>
        /// Finds at most one entrance per column. Each column is scanned top-down, and slots that
        /// cannot hold a tile or are not Normal are skipped. The first remaining slot becomes an
        /// entrance only if a tile can fall into it from the slot above, and otherwise the column
        /// gets none. At y = 0 the slot above is asked for at y = -1, and a null there passes
        /// CanFallFromSlotToSlot.
        /// </summary>
        private void FindEntrances()
        {
            this.AppBoardControllerObject.levelState.entrances.Clear();
            for (int x = 0; x < this.Board.Width; x++)
            {
                for (int y = 0; y < this.Board.Height; y++)
                {
                    TileSlot slot = this.Board.SlotAtPosition<TileSlot>(x, y);
                    TileSlot fromSlot = this.Board.SlotAtPosition<TileSlot>(x, y - 1);
                    if (!slot.CanContainTile())
                    {
                        continue;
                    }
                    if (slot.SlotType != TileSlot.Type.Normal)
                    {
                        continue;
                    }
                    if (!this.CanFallFromSlotToSlot(fromSlot, slot))
                    {
                        break;
                    }
                    this.AppBoardControllerObject.levelState.entrances.Add(slot);
                    break;
                }
            }
        }

        /// <summary>
        /// One pass over every slot using the given destination rule. Returns true if any tile is
        /// still falling, is counting down its landing time, or was moved into another slot during
        /// this pass.
        /// </summary>
        private bool UpdateBoard(NextSlotForTileInSlot nextSlotDel)
        {
            bool updating = false;
            SlotEnumerator<TileSlot> slotEnumerator = this.Board.SlotEnumerator<TileSlot>();
            while (slotEnumerator.MoveNext())
            {
                TileSlot current = slotEnumerator.Current;
                if (current.TileObject != null)
                {
                    // After a tile stops falling, its landing effects play once. The sound plays
                    // and is cleared, the particle is spawned and cleared, and then landingTime
                    // counts down from _LANDING_TIME.
                    if (current.TileObject.IsFalling())
                    {
                        updating = true;
                    }
                    else if (current.TileObject.landingParticle != null)
                    {
                        if (!string.IsNullOrEmpty(current.TileObject.landingSound))
                        {
                            Singleton<AudioController>.Instance.PlaySFX(current.TileObject.landingSound, 1f, 0f);
                            current.TileObject.landingSound = null;
                        }
                        PrefabLoader.InstantiateOnObject(current.gameObject, current.TileObject.landingParticle, null);
                        current.TileObject.landingTime = _LANDING_TIME;
                        current.TileObject.landingParticle = null;
                    }
                    else if (current.TileObject.landingTime > 0f)
                    {
                        current.TileObject.landingTime -= Time.deltaTime;
                        updating = true;
                    }
                }
                // Slots that don't report ShouldUpdateFalling are left as they are. So is a tile
                // when the rule returns no destination.
                if (!current.ShouldUpdateFalling())
                {
                    continue;
                }
                TileSlot nextSlot = nextSlotDel(current.X, current.Y);
                if (nextSlot == null)
                {
                    continue;
                }
                current.FallTileToSlot(nextSlot);
                updating = true;
            }
            return updating;
        }

        /// <summary>
        /// For each empty entrance, spawns one tile one row above it, either a drop ingredient or a
        /// tile from the color picker. Returns true if any tile was spawned. Returns false when
        /// levelState or its entrance list is null.
        /// </summary>
        private bool UpdateEntrances()
        {
            if ((this.AppBoardControllerObject.levelState == null) || (this.AppBoardControllerObject.levelState.entrances == null))
            {
                return false;
            }
            bool updating = false;
            // Board.TilePicker must be a ColorPicker, or this cast throws InvalidCastException.
            ColorPicker tilePicker = (ColorPicker) this.Board.TilePicker;
            PuzzleBoard board = base.BoardAsType<PuzzleBoard>();
            using (IEnumerator<TileSlot> list = this.AppBoardControllerObject.levelState.entrances.GetEnumerator())
            {
                while (list.MoveNext())
                {
                    TileSlot slot = list.Current;
                    if (slot.TileObject != null)
                    {
                        continue;
                    }
                    int spawnX = slot.X;
                    // CanFallFromSlotToSlot refuses a straight fall into a WallTop slot, so such
                    // an entrance is fed from a neighbouring column instead. The left neighbour is
                    // used when its diagonal rule from the row above leads here, otherwise the
                    // right one. If neither does, nothing spawns. For an entrance at (3,0), a
                    // match from (2,-1) spawns the tile above column 2.
                    if (slot.properties.ContainsKey(TileSlotPropertyType.WallTop))
                    {
                        if (this.NextSlotForTileInSlotWithDiagonal(slot.X - 1, slot.Y - 1) == slot)
                        {
                            spawnX = slot.X - 1;
                        }
                        else
                        {
                            if (this.NextSlotForTileInSlotWithDiagonal(slot.X + 1, slot.Y - 1) != slot)
                            {
                                continue;
                            }
                            spawnX = slot.X + 1;
                        }
                    }
                    // A spawned ingredient resets numPiecesDroppedSinceLastIngredient, and each
                    // ordinary tile adds one to it.
                    if (this.AppBoardControllerObject.ShouldAddDropIngredientTile())
                    {
                        board.AddFallingTile(slot, board.WorldPositionFromGamePosition(spawnX, slot.Y - 1), this.AppBoardControllerObject.NextFallingDropIngredientDescriptor());
                        this.AppBoardControllerObject.levelState.numPiecesDroppedSinceLastIngredient = 0;
                    }
                    else
                    {
                        Tile tile = board.AddFallingTile(slot, board.WorldPositionFromGamePosition(spawnX, slot.Y - 1), tilePicker.NextFallingAppTileMessage(board)) as Tile;
                        // The new tile starts at the speed of the tile under the entrance in the
                        // spawn column, times TILE_FALL_COHESION. If there is no such tile, the
                        // speed is left unchanged.
                        TileSlot slotTileFallingInto = board.SlotAtPosition<TileSlot>(spawnX, slot.Y + 1);
                        if ((slotTileFallingInto != null) && (slotTileFallingInto.TileObject != null))
                        {
                            tile.speed = slotTileFallingInto.TileObject.speed * Tile.TILE_FALL_COHESION;
                        }
                        this.AppBoardControllerObject.levelState.numPiecesDroppedSinceLastIngredient++;
                    }
                    updating = true;
                }
            }
            return updating;
        }

        /// <summary>
        /// Rules for moving a tile one row down into toSlot. A null fromSlot stands for entering
        /// from above the board and skips every fromSlot check.
        /// </summary>
        private bool CanFallFromSlotToSlot(TileSlot fromSlot, TileSlot toSlot)
        {
            if (toSlot == null)
            {
                return false;
            }
            // Only the row is checked here, so a move to X-1 or X+1 passes, which lets the same
            // test serve diagonal falls. A tile sitting in fromSlot must itself be able to fall.
            if (((fromSlot != null) && (fromSlot.Y + 1) != toSlot.Y) || ((fromSlot != null) && (fromSlot.TileObject != null) && !fromSlot.TileCanFall()))
            {
                return false;
            }
            // WallTop only blocks a fall from the same column. A diagonal fall into the same slot
            // is judged by CanFallDiagonallyFromSlotToSlot.
            if (((fromSlot != null) && (toSlot.X == fromSlot.X)) && toSlot.properties.ContainsKey(TileSlotPropertyType.WallTop))
            {
                return false;
            }
            if ((toSlot.TileObject != null) && !toSlot.TileCanFall())
            {
                return false;
            }
            if (!toSlot.CanContainTile())
            {
                return false;
            }
            if ((fromSlot != null) && !fromSlot.CanContainTile())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the empty Normal slot straight below, or null. When the slot below is a Hole,
        /// every step down through consecutive holes is checked. The first slot under the holes is
        /// returned if it is empty: from (2,1) with holes at (2,2) and (2,3), the result is (2,4).
        /// </summary>
        private TileSlot NextSlotForTileInSlotWithoutDiagonal(int x, int y)
        {
            TileSlot slot = this.Board.SlotAtPosition<TileSlot>(x, y);
            TileSlot nextSlot = this.Board.SlotAtPosition<TileSlot>(x, y + 1);
            if (nextSlot == null)
            {
                return null;
            }
            switch (nextSlot.SlotType)
            {
                case TileSlot.Type.Normal:
                {
                    if (nextSlot.TileObject != null)
                    {
                        return null;
                    }
                    if (!this.CanFallFromSlotToSlot(slot, nextSlot))
                    {
                        return null;
                    }
                    return nextSlot;
                }
                case TileSlot.Type.Hole:
                {
                    TileSlot fromSlot = slot;
                    while ((nextSlot != null) && (nextSlot.SlotType == TileSlot.Type.Hole))
                    {
                        if (!this.CanFallFromSlotToSlot(fromSlot, nextSlot))
                        {
                            return null;
                        }
                        fromSlot = nextSlot;
                        nextSlot = this.Board.SlotAtPosition<TileSlot>(fromSlot.X, fromSlot.Y + 1);
                    }
                    if (nextSlot == null)
                    {
                        return null;
                    }
                    if (nextSlot.TileObject != null)
                    {
                        return null;
                    }
                    return nextSlot;
                }
                case TileSlot.Type.Blocked:
                default:
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Tries the lower-right slot before the lower-left one. A diagonal target must be an empty
        /// Normal slot that is reachable, that nothing above will fill, and that walls don't shut
        /// off. It is also skipped when another falling tile has a claim on it or when this tile
        /// could simply fall straight down.
        /// </summary>
        private TileSlot NextSlotForTileInSlotWithDiagonal(int x, int y)
        {
            TileSlot slot = this.Board.SlotAtPosition<TileSlot>(x, y);
            int[] offsets = new int[] { 1, -1 };
            for (int i = 0; i < 2; i++)
            {
                TileSlot diagonalSlot = this.Board.SlotAtPosition<TileSlot>(x + offsets[i], y + 1);
                if (diagonalSlot == null)
                {
                    continue;
                }
                if (diagonalSlot.SlotType != TileSlot.Type.Normal)
                {
                    continue;
                }
                if (diagonalSlot.TileObject != null)
                {
                    continue;
                }
                if (!this.CanFallFromSlotToSlot(slot, diagonalSlot))
                {
                    continue;
                }
                // Leaves the slot for the tile or entrance above it, so a diagonal move doesn't
                // take a slot that a straight fall will fill.
                if (this.CanBeFilledByEntranceOrDirectFall(diagonalSlot))
                {
                    continue;
                }
                if (!this.CanFallDiagonallyFromSlotToSlot(x, y, diagonalSlot))
                {
                    continue;
                }
                TileSlot aboveSlot = this.Board.SlotAtPosition<TileSlot>(x, y - 1);
                TileSlot belowSlot = this.Board.SlotAtPosition<TileSlot>(x, y + 1);
                TileSlot fromSlot = this.Board.SlotAtPosition<TileSlot>(diagonalSlot.X, diagonalSlot.Y - 1);
                TileSlot leftOfFromSlot = this.Board.SlotAtPosition<TileSlot>(diagonalSlot.X - 1, diagonalSlot.Y - 1);
                // Yields when the falling, non-entrance tile directly above this slot could slide
                // into the neighbouring column at this row and then drop into the target.
                if ((aboveSlot != null) && (CanFallFromSlotToSlot(aboveSlot, fromSlot) && (CanFallFromSlotToSlot(fromSlot, diagonalSlot) && ((aboveSlot.TileObject != null) && (!this.AppBoardControllerObject.levelState.entrances.Contains(aboveSlot) && aboveSlot.TileObject.IsFalling())))))
                {
                    continue;
                }
                // leftOfFromSlot is this slot itself when moving right, which is why it is
                // excluded. When moving left, it is two columns to the left, and a falling tile in
                // an entrance there that could reach the target keeps priority.
                if (((leftOfFromSlot != null) && (leftOfFromSlot != slot)) && (CanFallFromSlotToSlot(leftOfFromSlot, diagonalSlot) && ((leftOfFromSlot.TileObject != null) && (this.AppBoardControllerObject.levelState.entrances.Contains(leftOfFromSlot) && leftOfFromSlot.TileObject.IsFalling()))))
                {
                    continue;
                }
                // A tile that can still drop straight into an empty Normal slot below never moves
                // diagonally.
                if ((belowSlot != null) && (belowSlot.SlotType == TileSlot.Type.Normal) && (belowSlot.TileObject == null) && this.CanFallFromSlotToSlot(slot, belowSlot))
                {
                    continue;
                }
                return diagonalSlot;
            }
            return null;
        }

        /// <summary>
        /// Wall checks for a diagonal move from (x,y) to potentialSlot. For example, moving right
        /// when (x,y) has WallRight and (x,y+1) has WallTop returns false. So does moving left when
        /// (x-1,y) has WallRight and the target has WallRight.
        /// </summary>
        private bool CanFallDiagonallyFromSlotToSlot(int x, int y, TileSlot potentialSlot)
        {
            TileSlot slot = this.Board.SlotAtPosition<TileSlot>(x, y);
            TileSlot leftSlot = this.Board.SlotAtPosition<TileSlot>(x - 1, y);
            TileSlot belowSlot = this.Board.SlotAtPosition<TileSlot>(x, y + 1);
            if (potentialSlot.properties.ContainsKey(TileSlotPropertyType.WallTop))
            {
                if ((potentialSlot.X < x) && potentialSlot.properties.ContainsKey(TileSlotPropertyType.WallRight))
                {
                    return false;
                }
                if (belowSlot != null)
                {
                    if ((potentialSlot.X > x) && belowSlot.properties.ContainsKey(TileSlotPropertyType.WallRight))
                    {
                        return false;
                    }
                    if (belowSlot.properties.ContainsKey(TileSlotPropertyType.WallTop))
                    {
                        return false;
                    }
                }
            }
            if (((slot != null) && (potentialSlot.X > x)) && (slot.properties.ContainsKey(TileSlotPropertyType.WallRight) && (belowSlot != null)))
            {
                if (belowSlot.properties.ContainsKey(TileSlotPropertyType.WallTop))
                {
                    return false;
                }
                if (belowSlot.properties.ContainsKey(TileSlotPropertyType.WallRight))
                {
                    return false;
                }
            }
            if (((slot != null) && (potentialSlot.X < slot.X)) && ((leftSlot != null) && leftSlot.properties.ContainsKey(TileSlotPropertyType.WallRight)))
            {
                if ((belowSlot != null) && belowSlot.properties.ContainsKey(TileSlotPropertyType.WallTop))
                {
                    return false;
                }
                if (potentialSlot.properties.ContainsKey(TileSlotPropertyType.WallRight))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks upward from slot while each step is a valid straight fall. Finding a tile, an
        /// entrance, or the top of the board means the slot will be filled from above. Meeting a
        /// blocked step, or the slot itself having WallTop, means it will not. For example, target
        /// (4,5) with (4,4) empty and a tile at (4,3) returns true.
        /// </summary>
        private bool CanBeFilledByEntranceOrDirectFall(TileSlot slot)
        {
            TileSlot aboveSlot = this.Board.SlotAtPosition<TileSlot>(slot.X, slot.Y - 1);
            TileSlot aboveSlotOriginal = slot;
            if (aboveSlotOriginal.properties.ContainsKey(TileSlotPropertyType.WallTop))
            {
                return false;
            }
            while (aboveSlot != null)
            {
                if (!this.CanFallFromSlotToSlot(aboveSlot, aboveSlotOriginal))
                {
                    return false;
                }
                if (aboveSlot.TileObject != null)
                {
                    return true;
                }
                if (this.AppBoardControllerObject.levelState.entrances.Contains(aboveSlot))
                {
                    // An entrance with WallTop is fed from a neighbouring column. It counts as
                    // unable to fill the slot when both neighbours have WallTop, or when the left
                    // neighbour and the entrance both have WallRight.
                    if (aboveSlot.properties.ContainsKey(TileSlotPropertyType.WallTop))
                    {
                        TileSlot leftSlot = this.Board.SlotAtPosition<TileSlot>(aboveSlot.X - 1, aboveSlot.Y);
                        TileSlot rightSlot = this.Board.SlotAtPosition<TileSlot>(aboveSlot.X + 1, aboveSlot.Y);
                        if (((leftSlot != null) && leftSlot.properties.ContainsKey(TileSlotPropertyType.WallTop)) && ((rightSlot != null) && rightSlot.properties.ContainsKey(TileSlotPropertyType.WallTop)))
                        {
                            return false;
                        }
                        if (((leftSlot != null) && leftSlot.properties.ContainsKey(TileSlotPropertyType.WallRight)) && aboveSlot.properties.ContainsKey(TileSlotPropertyType.WallRight))
                        {
                            return false;
                        }
                        return true;
                    }
                    return true;
                }
                aboveSlotOriginal = aboveSlot;
                aboveSlot = this.Board.SlotAtPosition<TileSlot>(aboveSlotOriginal.X, aboveSlotOriginal.Y - 1);
            }
            return true;
        }

        /// <summary>
        /// Lets UpdateBoard run the same pass with either the straight or the diagonal destination
        /// rule.
        /// </summary>
        private delegate TileSlot NextSlotForTileInSlot(int x, int y);
    }
}

namespace Belsavel.Game
{
    using Belsavel.Audio;
    using Belsavel.Core;
    using Belsavel.Event;
    using Belsavel.Game.HUD;
    using Belsavel.InputHandling;
    using Belsavel.Puzzle;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Idle turns touch swaps into moves and shows a hint after a delay. It also decides on entry
    /// and each update whether to go to Matching, Reshuffling, the end-game bonus or Removing.
    /// </summary>
    public class AppBoardStateIdle : AppBoardStateBehaviour
    {
        public static readonly string stateName = "Idle";
        private const float DELAY_UNTIL_HINT = 5f;
        /// <summary>
        /// Kept across touches, and reset after a valid swap is found.
        /// </summary>
        private SwapDetector _swapDetector = new SwapDetector(15f, 15f);
        /// <summary>
        /// Absolute Time.time at which the hint appears. 0 means no hint is scheduled.
        /// </summary>
        private float _showHintTime;
        private List<GameObject> _hintParticles = new List<GameObject>();
        /// <summary>
        /// Stored on entry so that touch callbacks, which get no animator, can still change state.
        /// </summary>
        private Animator _animator;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The async processor is active only while the board is idle, and is switched off
            // again in OnStateExit.
            Singleton<ApplicationController>.Instance.asyncProcessor.Active = true;
            this._animator = animator;
            this.AppBoardControllerObject.levelState.ignorePostSettleActions = false;
            this.AppBoardControllerObject.levelState.consecutiveMatches = 0;
            this.AppBoardControllerObject.levelState.hasActivatedConveyorBelts = false;
            this.AppBoardControllerObject.ResetControlTiles();
            this.AppBoardControllerObject.ClearSwappedSlots();
            // The first entry for a level state goes to Matching with ignorePostSettleActions set,
            // and registers no touch handlers on that path.
            if (!this.AppBoardControllerObject.levelState.initializeOnce)
            {
                this.AppBoardControllerObject.levelState.initializeOnce = true;
                this.AppBoardControllerObject.levelState.ignorePostSettleActions = true;
                this.TransitionToState(AppBoardStateMatching.stateName);
            }
            else
            {
                this.AppBoardControllerObject.FindSuggestedMatch();
                // Reshuffles only when the game is not flagged impossible and FindSuggestedMatch
                // found nothing. An impossible game stays idle with input on.
                if (!(this.AppBoardControllerObject.IsImpossibleGame() || (this.AppBoardControllerObject.levelState.suggestedMatch != null)))
                {
                    this.TransitionToState(AppBoardStateReshuffling.stateName);
                }
                else
                {
                    if (this.AppBoardControllerObject.autoPlay)
                    {
                        this.AppBoardControllerObject.AutoPlay();
                    }
                    this.ScheduleHint();
                    // These four subscriptions are removed by UnregisterNotifications, both on
                    // state exit and when the behaviour is disabled.
                    TouchInput.TouchBegin += new TouchInput.TouchEvent(this.OnTouchBegan);
                    TouchInput.TouchMove += new TouchInput.TouchEvent(this.OnTouchMoved);
                    TouchInput.TouchEnd += new TouchInput.TouchEvent(this.OnTouchEnded);
                    TouchInput.TouchCancel += new TouchInput.TouchEvent(this.OnTouchCanceled);
                    Singleton<ObjectPool>.Instance.Trim(AssetRegistry.Instance.GetAssetName("COLLECT_TRAIL_0"), 5);
                    // Runs one update at once, so a reached goal or pending matches are acted on
                    // in the entry frame.
                    this.OnStateUpdate(animator, stateInfo, layerIndex);
                    Tutorial.OnTutorialFinish += new Action(this.OnTutorialFinish);
                }
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            this.UnregisterNotifications();
            Singleton<ApplicationController>.Instance.asyncProcessor.Active = false;
            this.ClearSuggestedMatch();
            Tutorial.OnTutorialFinish -= new Action(this.OnTutorialFinish);
        }

        /// <summary>
        /// Drops the touch handlers if the behaviour is disabled without passing through
        /// OnStateExit.
        /// </summary>
        private void OnDisable()
        {
            this.UnregisterNotifications();
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // Shows the hint once hints are enabled, a hint is scheduled and its time has come.
            // ShowHint then sets the time to 0 so it doesn't repeat.
            if (Singleton<PuzzleUserInfo>.Instance.HintsEnabled && ((this._showHintTime > 0f) && (Time.time >= this._showHintTime)))
            {
                this.ShowHint();
            }
            if (this.AppBoardControllerObject.CanCurrentlyMakeMoves())
            {
                // The end-game bonus takes priority over pending matches, and neither is checked
                // while moves can't currently be made.
                if (this.AppBoardControllerObject.ReachedGoal() && (this.AppBoardControllerObject.CanStillMakeMoves() && !this.AppBoardControllerObject.EndGameBonusDisabled()))
                {
                    this.TransitionToState(AppBoardStateEndGameBonus.stateName);
                }
                else if (this.AppBoardControllerObject.levelState.matchedTiles.Count > 0)
                {
                    this.AppBoardControllerObject.levelState.ignorePostSettleActions = true;
                    this.TransitionToState(AppBoardStateRemoving.stateName);
                }
            }
        }

        private void ClearSuggestedMatch()
        {
            this.HideHint();
            this.AppBoardControllerObject.levelState.suggestedMatch = null;
        }

        private void TransitionToState(string stateName)
        {
            StateMachineUtils.TransitionToState(this._animator, stateName);
        }

        private void UnregisterNotifications()
        {
            // Removing a new delegate instance works because delegates compare equal by target and
            // method. Removing a handler that was never added does nothing.
            TouchInput.TouchBegin -= new TouchInput.TouchEvent(this.OnTouchBegan);
            TouchInput.TouchMove -= new TouchInput.TouchEvent(this.OnTouchMoved);
            TouchInput.TouchEnd -= new TouchInput.TouchEvent(this.OnTouchEnded);
            TouchInput.TouchCancel -= new TouchInput.TouchEvent(this.OnTouchCanceled);
        }

        private void OnTouchBegan(TouchInput.TouchEventData data)
        {
            this.OnTouchChanged(data, TouchPhase.Began);
        }

        private void OnTouchMoved(TouchInput.TouchEventData data)
        {
            this.OnTouchChanged(data, TouchPhase.Moved);
        }

        private void OnTouchEnded(TouchInput.TouchEventData data)
        {
            this.OnTouchChanged(data, TouchPhase.Ended);
        }

        private void OnTouchCanceled(TouchInput.TouchEventData data)
        {
            this.OnTouchChanged(data, TouchPhase.Canceled);
        }

        /// <summary>
        /// Every touch while a hint is enabled hides it, and hiding reschedules the hint 5 seconds
        /// later. A detected pair that ValidMove accepts is stored as the swapped slots, and the
        /// board goes to Swapping.
        /// </summary>
        private void OnTouchChanged(TouchInput.TouchEventData data, TouchPhase phase)
        {
            if (this.AppBoardControllerObject.CanCurrentlyMakeMoves())
            {
                if (Singleton<PuzzleUserInfo>.Instance.HintsEnabled && TouchInput.IsTouchDown)
                {
                    this.HideHint();
                }
                TileSlot[] swappedTileSlots = this._swapDetector.SwappedTileSlots(this.AppBoardControllerObject.Board, data, phase);
                if (((swappedTileSlots != null) && (swappedTileSlots.Length == 2)) && this.AppBoardControllerObject.ValidMove(swappedTileSlots))
                {
                    this._swapDetector.Reset();
                    Tile tileObject = swappedTileSlots[0].TileObject;
                    tileObject.StopSelectionParticle();
                    tileObject.PlaySelectionEndParticle();
                    Tile tile2 = swappedTileSlots[1].TileObject;
                    this.AppBoardControllerObject.ClearSwappedSlots();
                    // Both slots are looked up again from each tile's SlotX and SlotY after
                    // ClearSwappedSlots.
                    this.AppBoardControllerObject.SetSwappedSlots(base.Board.SlotAtPosition<TileSlot>(tileObject.SlotX, tileObject.SlotY), base.Board.SlotAtPosition<TileSlot>(tile2.SlotX, tile2.SlotY));
                    this.TransitionToState(AppBoardStateSwapping.stateName);
                }
            }
        }

        /// <summary>
        /// No hint is scheduled during a tutorial. OnTutorialFinish schedules one afterwards.
        /// </summary>
        private void ScheduleHint()
        {
            if (!this.AppBoardControllerObject.InTutorial())
            {
                this._showHintTime = Time.time + 5f;
            }
        }

        /// <summary>
        /// Puts every tile in the suggested match into the Hint state and spawns a hint particle on
        /// each slot. Any exception is caught and ignored before _showHintTime is cleared, so the
        /// next update tries again.
        /// </summary>
        private void ShowHint()
        {
            try
            {
                string assetName = AssetRegistry.Instance.GetAssetName("HINT");
                using (HashSet<ITileSlot>.Enumerator enumerator = this.AllTilesInSuggestedMatch().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        TileSlot current = (TileSlot) enumerator.Current;
                        current.TileObject.TileState = Tile.State.Hint;
                        // Each loaded particle is recorded so HideHint can return it to the pool.
                        PrefabLoader.InstantiateOnObject(current.gameObject, assetName, delegate (GameObject loadedObject) {
                            this._hintParticles.Add(loadedObject);
                        });
                    }
                }
                this._showHintTime = 0f;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the suggested tiles back to Idle, returns every hint particle to the pool and
        /// clears the list, then schedules the next hint.
        /// </summary>
        private void HideHint()
        {
            using (HashSet<ITileSlot>.Enumerator enumerator = this.AllTilesInSuggestedMatch().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TileSlot current = (TileSlot) enumerator.Current;
                    current.TileObject.TileState = Tile.State.Idle;
                }
            }
            string assetName = AssetRegistry.Instance.GetAssetName("HINT");
            using (List<GameObject>.Enumerator enumerator2 = this._hintParticles.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    GameObject current = enumerator2.Current;
                    Singleton<ObjectPool>.Instance.AddObject(current, assetName, 8);
                }
            }
            this._hintParticles.Clear();
            this.ScheduleHint();
        }

        /// <summary>
        /// Builds the set of slots to highlight. For an ordinary swap, slot1ToSwap is removed and
        /// slot2ToSwap is added, so TileSlots {A,B,C} with slot1 C and slot2 D gives {A,B,D}. A
        /// special swap adds both slots.
        /// </summary>
        private HashSet<ITileSlot> AllTilesInSuggestedMatch()
        {
            MatchedTiles tiles = this.AppBoardControllerObject.levelState.suggestedMatch;
            if (tiles == null)
            {
                // With no suggested match, an empty set makes ShowHint and HideHint loop over
                // nothing.
                return new HashSet<ITileSlot>();
            }
            HashSet<ITileSlot> set = new HashSet<ITileSlot>(tiles.TileSlots);
            if (tiles.isSpecialSwap)
            {
                set.Add(tiles.slot1ToSwap);
                set.Add(tiles.slot2ToSwap);
                return set;
            }
            set.Remove(tiles.slot1ToSwap);
            set.Add(tiles.slot2ToSwap);
            return set;
        }

        private void OnTutorialFinish()
        {
            this.ScheduleHint();
        }
    }
}
