/*
 * Turns pinata tiles that have reached their exploding stage into bursts of recolored tiles. On
 * entering the state, each exploding pinata plays a pop effect and sends jump animations to up to
 * five targetable slots. When a jump's callback runs, the destination tile is destroyed and the
 * slot ends up holding a colored tile in the pinata's color. The jumps go into the level's shared
 * board animation list. The state waits until that list stops animating, then moves to the
 * burrow-removing state.
 */
using System.Collections.Generic;

using Belsavel.Core;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
    public class AppBoardStateScattering : AppBoardStateBehaviour
    {
        /// <summary>
        /// Other states pass their own stateName to StateMachineUtils.TransitionToState in the same
        /// way to enter that state.
        /// </summary>
        public static readonly string stateName = "Scattering";
        
        override public void OnStateEnter(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {       
            ScatterTilesFromPinatas();
            // Runs the update check right away, so if no pinata started a jump, the state leaves
            // without waiting for the animator's next update call.
            OnStateUpdate(animator, stateInfo, layerIndex);
        }
        
        override public void OnStateUpdate(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Holds here while any jump started by ApplyScatteringAnimation is still playing, so
            // the recoloring done in the jump callbacks is complete before moving on.
            if (AppBoardControllerObject.levelState.boardAnimations.Animating())
            { 
                return;
            }

            StateMachineUtils.TransitionToState(animator, AppBoardStateBurrowRemoving.stateName);
        }

        /// <summary>
        /// Collects the pinatas whose InExplodingStage is true and spawns each one's pop effect
        /// during the same scan. TileObject is dereferenced without a check, so the enumerator is
        /// relied on to yield only slots that hold a tile.
        /// </summary>
        private List<TilePrimaryPropertyPinata> GetExplodingPinatas()
        {
            var pinatas = new List<TilePrimaryPropertyPinata>();
            SlotWithTileEnumerator<TileSlot> e = boardController.Board.SlotWithTileEnumerator<TileSlot>();
            while (e.MoveNext())
            {
                TileSlot slot = e.Current;
                if (slot.TileObject.PrimaryProperty.PropertyType() != TilePrimaryPropertyType.Pinata)
                {
                    continue;
                }
                
                TilePrimaryPropertyPinata pinata = slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertyPinata>();    
                if (!pinata.InExplodingStage())
                {
                    continue;
                }
                
                pinatas.Add(pinata);

                // The asset key embeds the integer value of the pinata's color, so the pop effect
                // asset is chosen per color.
                string prefabName =
                    AssetRegistry.Instance.GetAssetName("PINATA_" + ((int) pinata.message.color) + "_POP");
                // If the loaded object has a OneShotParticle, it is flagged for pooling with a
                // limit of 10 and given the prefab name it was loaded from. Objects without one
                // are left as they are.
                PrefabLoader.InstantiateOnObject(slot.gameObject, prefabName, loadedObject =>
                {
                    OneShotParticle particle = loadedObject.GetComponent<OneShotParticle>();
                    if (particle != null)
                    {
                        particle.shouldPool = true;
                        particle.limit = 10;
                        particle.prefabName = prefabName;
                    }
                });                             
            }
            return pinatas;
        }

        /// <summary>
        /// Gathers every slot, empty or not, for which CanBeTargetedByPinata holds. The comparer
        /// and ExplodePinatas both handle a null TileObject, so empty slots can be targets.
        /// </summary>
        private List<TileSlot> GetReplaceableTiles()
        {
            SlotEnumerator<TileSlot> e = boardController.Board.SlotEnumerator<TileSlot>();
            var slots = new List<TileSlot>();
            while (e.MoveNext())
            {
                TileSlot slot = e.Current;
                if (slot.CanBeTargetedByPinata())
                {
                    slots.Add(slot);
                }
            }
            return slots;
        }

        /// <summary>
        /// Sorts slots by ascending priority: colored or any other tiles are 0, special tiles are 1
        /// and empty slots are 2. Pinatas therefore reach colored tiles first and empty slots last.
        /// </summary>
        class PinataPriorityTargetComparer : IComparer<TileSlot>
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

                // Priorities only range from 0 to 2, so the subtraction cannot overflow. A
                // negative result puts slotA first.
                return pA - pB;
            }
        }
        
        private void ExplodePinatas(List<TilePrimaryPropertyPinata> pinatas, List<TileSlot> slots)
        {
            foreach (TilePrimaryPropertyPinata pinata in pinatas)
            {
                // The shared list is reshuffled and re-sorted for each pinata, so ties within a
                // priority come up in a new random order each time. Slots are never removed from
                // the list, so two pinatas can pick the same slot.
                slots.Shuffle();
                slots.Sort(new PinataPriorityTargetComparer());

                // Each pinata hits at most five slots. With fewer eligible slots, it hits all of
                // them.
                int targetsToHit = 5; // max
                foreach (TileSlot slot in slots)
                {
                    if (targetsToHit == 0)
                    {
                        break;
                    }

                    // Tiles already in the pinata's color are skipped without using up a hit.
                    // Empty slots have no tile to compare, so they are always eligible.
                    if (slot.TileObject != null && slot.TileObject.TileColor == pinata.message.color)
                    {
                        continue;
                    }

                    ApplyScatteringAnimation(pinata, slot);
                    targetsToHit--;
                }
                
                // The pinata moves to stage 1 and its material is refreshed, whether or not any
                // target was found.
                pinata.message.stage = 1;
                pinata.UpdateMaterialForCount();
            }
        }

        private void ApplyScatteringAnimation(TilePrimaryPropertyPinata pinata, TileSlot destinationSlot)
        {
            // The jump starts at the pinata and carries its material. Its timing argument is
            // distance/10, so a slot 20 units away gives 2. Only the last callback is supplied,
            // and it runs MakePinataHappen on the destination.
            var animation = BoardAnimationJump.MakeObject(pinata.gameObject.transform.position, destinationSlot,
                pinata.PieceMaterial(), false, true, 
                UnityEngine.Vector3.Distance(pinata.gameObject.transform.position, destinationSlot.transform.position) / 10f, 
                    null,
                gameObject =>
                {
                    MakePinataHappen(pinata, destinationSlot);
                });

            (boardController as AppBoardController).levelState.boardAnimations.Add(animation);
            Belsavel.Audio.AudioController.Instance.PlaySFXNoOverlap("sfx_pinata_scatter.wav", 10, 1.0f);
        }

        private void MakePinataHappen(TilePrimaryPropertyPinata pinata, TileSlot destinationSlot)
        {
            TileSlot slot = destinationSlot;

            // The destination tile is destroyed first. If a tile is still in the slot afterwards,
            // it is kept and only recolored. Otherwise a new colored tile is made for the slot at
            // the slot's own world position.
            destinationSlot.DestroyTile(0, true, false, AppBoardControllerObject);
            if (slot.TileObject == null)
            {
                AppTileMessage message = new AppTileMessage();
                message.primary.SetProperty(TilePrimaryPropertyType.Colored, new TilePrimaryPropertyColoredMessage());
                AppBoardControllerObject.Board.TileFactory.MakeFallingTileForSlot(message, slot,
                    AppBoardControllerObject.Board.WorldPositionFromGamePosition(slot.X, slot.Y), AppBoardControllerObject.Board);
            }

            // Both paths end here, replacing the slot's tile property with a colored one in the
            // pinata's color.
            ReplaceTilePrimaryProperty(slot.TileObject, pinata.message.color);
        }

        /// <summary>
        /// Installs a fresh Colored primary property, built from a message that carries only the
        /// color, in place of whatever primary property the tile had.
        /// </summary>
        private void ReplaceTilePrimaryProperty(Tile tileToReplace, Tile.Color color)
        {
            TilePrimaryPropertyColoredMessage message = new TilePrimaryPropertyColoredMessage();
            message.color = color;
            ITilePrimaryProperty property = new TilePrimaryPropertyColored();
            property.SetupWithMessage(message);

            tileToReplace.PrimaryProperty = property;
        }

        private void ScatterTilesFromPinatas()
        {       
            // get pinatas to explode
            List<TilePrimaryPropertyPinata> explodingPinatas = GetExplodingPinatas();
            // Target slots are only gathered when at least one pinata is exploding.
            if (explodingPinatas.Count > 0)
            {
                // get slots to replace
                List<TileSlot> replaceableTiles = GetReplaceableTiles();

                // replace tiles
                ExplodePinatas(explodingPinatas, replaceableTiles);
            }
        }

    }
}
