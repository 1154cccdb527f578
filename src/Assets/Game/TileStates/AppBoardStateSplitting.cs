/*
 * Spreads splitter tiles that are splitting onto other slots. On entering, each splitting splitter
 * is put in its own match and marked for removal. If at least two unused targets remain and it has
 * more than one hitpoint, it launches jumps to two target slots, and each of those slots becomes a
 * splitter with one hitpoint fewer. Targets are shuffled, then ordered to prefer empty slots, and
 * a single running index hands each target out once across all splitters. The state moves on at
 * once, to removing if any splitter was splitting and to falling otherwise, while the jumps stay
 * in the shared board animation list.
 */
using System.Collections.Generic;

using Belsavel.Core;
using Belsavel.Puzzle;
using Belsavel.Audio;

namespace Belsavel.Game
{
    public class AppBoardStateSplitting : AppBoardStateBehaviour
    {
        public static readonly string stateName = "Splitting";
        
        override public void OnStateEnter(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {       
            // The transition happens immediately on entry; this state has no update step that
            // waits for the jump animations.
            bool didASplit = ScatterSplitters();
            
            // go to removing if a split happened, otherwise go to falling.
            if (didASplit)
            {
                StateMachineUtils.TransitionToState(animator, AppBoardStateRemoving.stateName);
            }
            else
            {
                StateMachineUtils.TransitionToState(animator, AppBoardStateFalling.stateName);
            }
        }
        
        /// <summary>
        /// Every slot, empty or not, that passes CanBeTargetedBySplitter is a candidate. The
        /// comparer and MakeSplittingHappen both handle a null TileObject.
        /// </summary>
        private List<TileSlot> GetReplaceableTileSlotsBySplitter()
        {
            SlotEnumerator<TileSlot> e = boardController.Board.SlotEnumerator<TileSlot>();
            var slots = new List<TileSlot>();
            while (e.MoveNext())
            {
                TileSlot slot = e.Current;
                if (slot.CanBeTargetedBySplitter())
                {
                    slots.Add(slot);
                }
            }
            return slots;
        }
        
        /// <summary>
        /// Uses the same priorities as the pinata comparer but in descending order: empty slots (2)
        /// come first, then special tiles (1), then colored or other tiles (0).
        /// </summary>
        class SplitterPriorityTargetComparer : IComparer<TileSlot>
        {
            private int getPriority(TileSlot slot)
            {
                TilePrimaryPropertyType primaryType = (slot.TileObject != null ? slot.TileObject.PrimaryProperty.PropertyType() : TilePrimaryPropertyType.None);

                switch (primaryType)
                {
                    case TilePrimaryPropertyType.None:
                        return 2;
                    case TilePrimaryPropertyType.Special:
                        return 1;
                    case TilePrimaryPropertyType.Colored:
                    default:
                        return 0;
                }
            }
              
            public int Compare(TileSlot slotA, TileSlot slotB)
            {
                int pA = getPriority(slotA);
                int pB = getPriority(slotB);

                // pB - pA reverses the usual order, so higher priorities sort earlier.
                return pB - pA;
            }
        }

        /// <summary>
        /// Replaces the tile's primary property with a new splitter holding the given hitpoints,
        /// for example 2 when the parent had 3.
        /// </summary>
        private void ReplaceTileWithSplitter(Tile tileToReplace, int splitterHP)
        {
            TilePrimaryPropertySplitterMessage message = new TilePrimaryPropertySplitterMessage();
            message.hitpoints = splitterHP;
            ITilePrimaryProperty property = new TilePrimaryPropertySplitter();
            property.SetupWithMessage(message);

            tileToReplace.PrimaryProperty = property;
        }
        
        /// <summary>
        /// TileObject is dereferenced without a check, so only slots holding a tile are expected.
        /// The method keeps those whose splitter reports IsSplitting.
        /// </summary>
        private List<TileSlot> GetSplittingTileSlots()
        {
            var splitSlots = new List<TileSlot>();
            SlotWithTileEnumerator<TileSlot> e = boardController.Board.SlotWithTileEnumerator<TileSlot>();
            while (e.MoveNext())
            {
                TileSlot slot = e.Current;
                if (slot.TileObject.PrimaryProperty.PropertyType() != TilePrimaryPropertyType.Splitter)
                {
                    continue;
                }
                
                var splitter = slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertySplitter>();
                if (!splitter.IsSplitting())
                {
                    continue;
                }
                
                splitSlots.Add(slot);
            }
            return splitSlots;
        }
        
        private bool ScatterSplitters()
        {   
            // get splitters that are splitting
            List<TileSlot> splittingSlots = GetSplittingTileSlots();
            if (splittingSlots.Count > 0)
            {
                // get slots to replace
                List<TileSlot> replaceableTileSlots = GetReplaceableTileSlotsBySplitter();
                
                // shuffle and sort for better target dispersion and priority to target empty slots
                replaceableTileSlots.Shuffle();
                // Sorting after the shuffle keeps empty slots first while leaving the order within
                // each priority random. This is done once for all splitters, not once per
                // splitter.
                replaceableTileSlots.Sort(new SplitterPriorityTargetComparer());

                // A shared cursor into the sorted targets. It only ever grows, so no target slot
                // is handed to two splitters.
                int targetsHit = 0;
                // for each splitting tile
                foreach (TileSlot splittingTileSlot in splittingSlots)
                {
                    // Each splitting splitter gets its own match from the registry, so it is among
                    // the queued matches even when it spawns nothing.
                    MatchedTiles matchInfo = MatchedTiles.Registry.Fetch();
                    matchInfo.TileSlots.Add(splittingTileSlot);
                    AppBoardControllerObject.levelState.matchedTiles.Add(matchInfo);
                    TilePrimaryPropertySplitter splitter = splittingTileSlot.TileObject.PrimaryPropertyForType<TilePrimaryPropertySplitter>();
                    splitter.MarkForRemoval();

                    // there are absolutely no targets for the piece to target
                    if (replaceableTileSlots.Count - targetsHit < 2)
                    {
                        // we are done increment the collection
                        if (splitter.collectionAmount == 0)
                        {
                            // Only set while still zero, so an amount already recorded is not
                            // overwritten.
                            splitter.collectionAmount = splitter.PotentialPieces;
                        }
                        
                        // Example: with 5 targets and three splitters of 3 hitpoints, the first
                        // takes targets 0–1 and the second takes 2–3. That leaves 1 for the third,
                        // which lands here and has its hitpoints set to 1.
                        splitter.message.hitpoints = 1;
                    }
                    else if (splitter.message.hitpoints > 1)
                    {
                        // Reached only with at least two unused targets and more than one
                        // hitpoint. A splitter with one hitpoint or fewer is marked for removal
                        // without spawning anything.
                        for (int i = 0; i < 2; ++i)
                        {
                            // there are no more replaceableTileSlots
                            if (targetsHit >= replaceableTileSlots.Count)
                            {
                                break;
                            }

                            // Targets are taken in sorted order, so empty slots are used before
                            // occupied ones.
                            TileSlot targetSlot = replaceableTileSlots[targetsHit];
                            targetsHit++;

                            ApplyAnimation(splittingTileSlot, splitter, targetSlot);
                        }
                    }
                }
                
                // Returns true whenever some splitter was splitting, even if no jump was launched.
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Plays the pop effect at the source slot, then launches a jump whose material matches the
        /// child size, hitpoints - 1, with distance/10 as its timing argument. The first callback
        /// destroys whatever tile is at the destination, and the second turns the slot into a
        /// splitter.
        /// </summary>
        private void ApplyAnimation(TileSlot splittingSlot, TilePrimaryPropertySplitter splitter, TileSlot destinationSlot)
        {
            PrefabLoader.InstantiateOnObject(splittingSlot.gameObject, AssetRegistry.Instance.GetAssetName("SPLITTER_POP"), null);
            var animation = BoardAnimationJump.MakeObject(splittingSlot.gameObject.transform.position, destinationSlot,
                TilePrimaryPropertySplitter.GetMaterialForSize(splitter.message.hitpoints - 1), true, 
                false, UnityEngine.Vector3.Distance(splittingSlot.gameObject.transform.position, destinationSlot.transform.position) / 10f,
                gameObject =>
                {
                    destinationSlot.DestroyTile(0, true, false, AppBoardControllerObject); 
                },
                gameObject =>
                {
                    // splitter.message.hitpoints is read when this callback runs, not when the
                    // jump is created.
                    MakeSplittingHappen(splitter, destinationSlot);
                });

            (boardController as AppBoardController).levelState.boardAnimations.Add(animation);
            AudioController.Instance.PlaySFXNoOverlap("sfx_splitter_hit.wav", 10, 1.0f);
        }

        private void MakeSplittingHappen(TilePrimaryPropertySplitter splitter, TileSlot destinationSlot)
        {
            // If the slot is empty, a new splitter tile with a default message is made for it at
            // the slot's own position, so there is a tile to take the property below.
            if (destinationSlot.TileObject == null)
            {
                AppTileMessage message = new AppTileMessage();
                message.primary.SetProperty(TilePrimaryPropertyType.Splitter, new TilePrimaryPropertySplitterMessage());
                AppBoardControllerObject.Board.TileFactory.MakeFallingTileForSlot(message, destinationSlot,
                    AppBoardControllerObject.Board.WorldPositionFromGamePosition(destinationSlot.X, destinationSlot.Y), AppBoardControllerObject.Board);
            }
            
            // Child hitpoints are one less than the parent's, so a 3-hitpoint splitter spawns two
            // 2-hitpoint splitters.
            ReplaceTileWithSplitter(destinationSlot.TileObject, splitter.message.hitpoints - 1);
        }
    }
}
