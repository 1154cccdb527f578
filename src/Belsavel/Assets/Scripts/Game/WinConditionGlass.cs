/*
 * Tracks a glass-collection goal as per-recipe counts read from level data. The constructor sorts
 * the level's glass slots: blank cells that allow a collectible become candidate cells, and every
 * other glass slot joins a group record by group id. Each group record owns a placeholder object
 * that loads a prefab chosen by its shape, and any requested collectibles are then packed at
 * random into the candidate cells. During play, a match or tile removal on a glass slot collects
 * the whole group only when every slot in it has count zero and no blocking tile. Collecting
 * launches a flying recipe amount from the group's centre and destroys the collectible after the
 * match's removal delay. UpdateForRecipeAmountMessage decrements the counts, and the counting
 * methods feed the win check, the close-to-win text and the progress string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Belsavel.Core;
using Belsavel.Puzzle;
using Belsavel.Audio;

namespace Belsavel.Game
{
    [Serializable]
    public class WinConditionGlass : IAppWinCondition, Belsavel.Puzzle.IWinCondition
    {
        /// <summary>
        /// Non-generic subclass that fixes the key and value types, mapping a glass group id to its
        /// group record.
        /// </summary>
        [Serializable] public class GlassGroupDataDictionary : SerializableDictionary<int, GlassGroupData> {}

        [Serializable]
        public class GlassGroupData
        {
            public GlassType glassType;
            /// <summary>
            /// Coordinates still counted for the group; the record counts as collected once this
            /// set is emptied.
            /// </summary>
            public HashSet<IntVector2> slots;
            public GameObject collectible;
            /// <summary>
            /// Size in cells, copied from the first message seen for the group.
            /// </summary>
            public int width;
            public int height;
        }

        public class GlassToAddItem
        {
            public TileSlotPropertyGlassMessage message;
            public int x;
            public int y;
        }

        /// <summary>
        /// Starting counts, never changed after construction; OriginalWinConditionAmount and
        /// GoalProgress measure against them.
        /// </summary>
        private readonly Dictionary<RecipeAmountMessage, int> _originalRecipeAmounts;
        /// <summary>
        /// Lazily summed total; 0 means "not yet summed", so a level whose total is 0 sums again on
        /// each call.
        /// </summary>
        private int _originalWinConditionAmount = 0;
        /// <summary>
        /// Live counts; a key is removed rather than left at zero, so Count equals the number of
        /// recipe types still open.
        /// </summary>
        private Dictionary<RecipeAmountMessage, int> _currentRecipeAmounts;
        private BoardAnimationList _animations = new BoardAnimationList();
        private GlassGroupDataDictionary _groupData = new GlassGroupDataDictionary();
        /// <summary>
        /// Blank glass cells with a positive count that may hold a collectible; these are the only
        /// cells random collectibles may cover.
        /// </summary>
        private List<IntVector2> _blankGlassSlots = new List<IntVector2>();
        /// <summary>
        /// Cache from x then y to a vector, so the same coordinates always give back the same
        /// IntVector2 instance.
        /// </summary>
        private Dictionary<int, Dictionary<int, IntVector2>> _cachedVectors = new Dictionary<int, Dictionary<int, IntVector2>>();

        public WinConditionGlass(AppLevelDataMessage levelData, Belsavel.Puzzle.IPuzzleBoard board)
        {
            _originalRecipeAmounts = levelData.appLevel.RecipeAmounts();
            // Both dictionaries start equal, so "destroyed" in GoalProgress starts at 0 for every
            // type.
            _currentRecipeAmounts = new Dictionary<RecipeAmountMessage, int>(_originalRecipeAmounts);

            var goalGlassMsg = levelData.appLevel.goal.glass;
            var collectiblesToAdd = new Dictionary<GlassDescriptorMessage, int>(goalGlassMsg.collectiblesToAdd.data);

            // Highest id among level-defined groups; random groups are numbered above it, e.g.
            // level groups 0 and 3 give random ids from 5, and with no groups they start at 1.
            int highestGroupId = -1;
            foreach (var tileSlotMsg in levelData.appLevel.slots)
            {
                if (!tileSlotMsg.properties.Properties.ContainsKey(TileSlotPropertyType.Glass))
                    continue;

                var glassMsg = (TileSlotPropertyGlassMessage) tileSlotMsg.properties.Properties[TileSlotPropertyType.Glass];
                // Blank slots never join a group; they only become candidate cells, and blank
                // slots with count 0 are ignored.
                if (glassMsg.glassType == GlassType.Blank)
                {
                    if (glassMsg.count > 0 && !glassMsg.cantHaveCollectible)
                        _blankGlassSlots.Add(VectorForCoordinates(tileSlotMsg.tileSlot.x, tileSlotMsg.tileSlot.y));
                }
                else
                {
                    GlassGroupData groupData;
                    // The first slot of a group creates the record and its collectible;
                    // AddGroupForMessage registers it, so the second lookup finds it.
                    _groupData.TryGetValue(glassMsg.groupId, out groupData);
                    if (null == groupData)
                    {
                        AddGroupForMessage(glassMsg, tileSlotMsg.tileSlot.x, tileSlotMsg.tileSlot.y);
                        _groupData.TryGetValue(glassMsg.groupId, out groupData);
                        highestGroupId = Math.Max(highestGroupId, glassMsg.groupId);
                    }

                    // Slots with count 0 are left out, so a group whose counts are all zero has no
                    // slots and match handling ignores it.
                    if (glassMsg.count > 0)
                        groupData.slots.Add(IntVector2.Of(tileSlotMsg.tileSlot.x, tileSlotMsg.tileSlot.y));
                }
            }

            // Random placement runs only after all level groups are known, so the new ids cannot
            // clash with them.
            if (collectiblesToAdd.Count > 0)
                AddRandomCollectibles(collectiblesToAdd, highestGroupId + 1, board);
        }

        public System.Collections.Generic.ICollection<RecipeAmountMessage> RecipeAmounts
        {
            get
            {
                // A live view of the keys, so it shrinks as types complete.
                return _currentRecipeAmounts.Keys;
            }
        }

        public int QuantityForRecipeAmountMessage(RecipeAmountMessage recipeAmountMessage)
        {
            int value = 0;
            // A missing key leaves the value at 0, so completed or unknown types report 0.
            _currentRecipeAmounts.TryGetValue(recipeAmountMessage, out value);
            return value;
        }

        /// <summary>
        /// Takes one from a type's count, removing the key when it would reach 0; an absent or zero
        /// key returns before the win check.
        /// </summary>
        public void UpdateForRecipeAmountMessage(RecipeAmountMessage message)
        {
            int before = _currentRecipeAmounts.GetValueOrDefault(message);
            if (before == 0)
                return;

            if (before == 1)
                _currentRecipeAmounts.Remove(message);
            else
                _currentRecipeAmounts.Update(message, before - 1);

            // WinGame fires only on the decrement that empties the last type.
            if (ReachedGoal())
                Singleton<AppGameController>.Instance.WinGame();
        }

        public void UpdateProgressWithMatchAtSlot(TileSlot slot, AppGameController gameController, AppBoardController boardController, MatchedTiles match)
        {
            // Finds the slot's group through its glass group id; slots without a glass property do
            // not affect progress.
            var glassProperty = slot.Property<TileSlotPropertyGlass>(TileSlotPropertyType.Glass);
            if (null == glassProperty)
                return;

            var groupData = _groupData.GetValueOrDefault(glassProperty.message.groupId);
            // An emptied slot set marks a group already collected, so a second match on it stops
            // here and cannot launch a second flying item.
            if (null == groupData || groupData.slots.Count == 0) // no slots to change
                return;

            // All-or-nothing check: any slot that still has glass count left, or that holds a tile
            // that can neither be removed nor fall, postpones collection until a later call.
            foreach (IntVector2 vec in groupData.slots)
            {
                var s = boardController.Board.SlotAtPosition<TileSlot>(vec.x, vec.y);
                var p = s.Property<TileSlotPropertyGlass>(TileSlotPropertyType.Glass);
                if (p != null && p.message.count > 0) // not reached the limit of this glassish object
                    return;

                if (s.TileObject != null && !s.TileObject.CanBeRemoved() && !s.TileCanFall()) // we cannot remove the tile. Wait for our best timing
                    return;
            }
            // Cleared before launching, so later calls for this group stop at the empty-set check.
            groupData.slots.Clear();

            var width = groupData.width;
            var height = groupData.height;
            var recipeAmountMessage = glassProperty.RecipeAmountMessage;
            var position = groupData.collectible.transform.position;
            // The collectible sits at the group's origin cell; the offset moves to the centre,
            // e.g. a 3x2 group shifts by (1, -0.5).
            position += new Vector3(((width - 1) / 2.0f), -((height - 1) / 2.0f), 0.0f);

            // The score update fires only when the game controller accepts the flying item.
            if (gameController.AddFlyingRecipeAmount(this, recipeAmountMessage, position, match.RemovalDelay, width, height))
                ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.RecipeProperty);

            // The coroutine runs on a component of the collectible itself, so destruction waits
            // out the same removal delay as the match.
            var monoBehavior = groupData.collectible.GetOrAddComponent<MonoBehaviour>();
            monoBehavior.StartCoroutine(DestroyCollectibleAfterDelay(match.RemovalDelay, groupData.collectible, glassProperty.message.groupId));
        }

        /// <summary>
        /// Waits the match's removal delay, then destroys the collectible and drops the group
        /// record.
        /// </summary>
        private System.Collections.IEnumerator DestroyCollectibleAfterDelay(float delay, GameObject collectible, int groupId)
        {
            yield return new WaitForSeconds(delay);
            DestroyCollectible(collectible, groupId);
        }

        private void DestroyCollectible(GameObject collectible, int groupId)
        {
            UnityEngine.Object.Destroy(collectible);
            // Removing the record makes later lookups for this group id return null.
            _groupData.Remove(groupId);

            AppGameController.TriggerCharacterAnimation(CharacterAnimationType.Action);
            Singleton<AudioController>.Instance.PlaySFX("sfx_goal_collect_fish.wav", 1.0f, 0.0f);
        }

        public void UpdateProgressWithTileRemoval(Tile removedTile, AppGameController gameController, AppBoardController boardController, MatchedTiles match)
        {
            // Maps the removed tile to its slot and follows the same collection path as a match.
            var slot = boardController.Board.SlotAtPosition<TileSlot>(removedTile.SlotX, removedTile.SlotY);
            UpdateProgressWithMatchAtSlot(slot, gameController, boardController, match);
        }

        /// <summary>
        /// Counts the match's tiles per recipe type and returns true only if no type needs more
        /// than the match holds, e.g. 2 left with 3 matching tiles gives true and 4 left gives
        /// false; an empty match gives true.
        /// </summary>
        public bool CanProgressBeCompleteWithMatch(MatchedTiles match)
        {
            var map = new Dictionary<RecipeAmountMessage, int>();
            foreach (TileSlot slot in match.TileSlots)
            {
                var recipeAmountMsg = slot.TileObject.RecipeAmountMessage();
                if (!map.ContainsKey(recipeAmountMsg))
                    map[recipeAmountMsg] = 0;

                map[recipeAmountMsg] = map[recipeAmountMsg] + 1;
            }

            foreach (var recipeAmount in map)
            {
                if (QuantityForRecipeAmountMessage(recipeAmount.Key) > recipeAmount.Value)
                    return false;
            }
            return true;
        }

        public int WinConditionRemaining()
        {
            // Sum of the live counts; completed types have been removed and add nothing.
            int wincon = 0;
            foreach (var amount in _currentRecipeAmounts)
            {
                wincon += amount.Value;
            }
            return wincon;
        }

        public int OriginalWinConditionAmount()
        {
            // Summed on first use from the fixed originals and cached.
            if (_originalWinConditionAmount == 0)
                foreach (var amount in _originalRecipeAmounts)
                {
                    _originalWinConditionAmount += amount.Value;
                }

            return _originalWinConditionAmount;
        }

        /// <summary>
        /// Builds one "type/destroyed/total" entry per original type joined by "#", e.g. type 2
        /// with 5 originally and 3 left gives "2/2/5"; completed types read 0 left, so destroyed
        /// equals total.
        /// </summary>
        public string GoalProgress()
        {
            var messages = new List<string>();
            foreach (var e in _originalRecipeAmounts)
            {
                var newValue = _currentRecipeAmounts.GetValueOrDefault(e.Key);
                int destroyed = e.Value - newValue;
                messages.Add(string.Format("{0}/{1}/{2}", (int) e.Key.glassType, destroyed, e.Value));
            }
            return String.Join("#", messages.ToArray());
        }

        public bool IsCloseToWin()
        {
            // The constant is the level-type key that picks which AppConstants thresholds the
            // helper reads.
            return WinConditionHelper.IsCloseToWin(WinConditionRemaining(),
                                                   OriginalWinConditionAmount(),
                                                   _currentRecipeAmounts.Count,
                                                   3); // glass
        }

        public string CloseToWinText()
        {
            // Picks one of three strings: the normal text when not close to winning, a one-away
            // text at exactly one remaining, and otherwise a formatted text with the count
            // remaining.
            if (!IsCloseToWin())
                return Singleton<AppStrings>.Instance.StringForKey("LEVEL_LOSE_UPSELL:GLASS_NORMAL");

            int dropsRemaining = WinConditionRemaining();
            if (dropsRemaining == 1)
                return Singleton<AppStrings>.Instance.StringForKey("LEVEL_LOSE_UPSELL:GLASS_ONE_AWAY");

            return String.Format(Singleton<AppStrings>.Instance.StringForKey("LEVEL_LOSE_UPSELL:GLASS_ALMOST"), dropsRemaining);
        }

        public void CompleteGoal()
        {
            // Emptying the counts makes ReachedGoal true before WinGame runs.
            _currentRecipeAmounts.Clear();
            Singleton<AppGameController>.Instance.WinGame();
        }

        public bool ReachedGoal()
        {
            return _currentRecipeAmounts.Count == 0;
        }

        public void Reset()
        {
            // Destroys any collectibles still present; group records, counts and cached vectors
            // are left as they are.
            foreach (var group in _groupData.Values) {
                if (group.collectible)
                    UnityEngine.Object.Destroy(group.collectible);
            }

            _animations.Clear();
        }

        public bool AddToRecipe(RecipeAmountMessage recipeAmountMessage, int amount) {
            // Adding to the recipe is not supported here, so this always reports false.
            return false;
        }

        // Try to use a hashtable based on hashes of the tuples
        private IntVector2 VectorForCoordinates(int x, int y)
        {
            // On a miss the inner dictionary for x is created first; the vector is then stored
            // under y and returned by every later call.
            Dictionary<int, IntVector2> firstDimension;
            _cachedVectors.TryGetValue(x, out firstDimension);
            if (null == firstDimension)
            {
                firstDimension = new Dictionary<int, IntVector2>();
                _cachedVectors.Add(x, firstDimension);
            }
            if (firstDimension.ContainsKey(y))
                return firstDimension[y];

            var vector = IntVector2.Of(x, y);
            firstDimension.Add(y, vector);

            return vector;
        }

        private void AddGroupForMessage(TileSlotPropertyGlassMessage glassMsg, int x, int y)
        {
            // Builds the record with an empty slot set; callers fill the slots.
            var groupData = new GlassGroupData();
            groupData.glassType = glassMsg.glassType;
            groupData.collectible = new GameObject("Glass Collectible");
            // The parent object is placed at the world position of the origin cell.
            groupData.collectible.transform.position = PuzzleBoard.WorldPositionFromGamePosition(x, y, 9, 9);
            groupData.width = glassMsg.width;
            groupData.height = glassMsg.height;

            groupData.slots = new System.Collections.Generic.HashSet<IntVector2>();

            string glassPrefab = null;
            // Only these three types get a prefab; any other type, Blank included, keeps just the
            // empty parent.
            switch (glassMsg.glassType) {
            case GlassType.Rectangle:
                glassPrefab = "collectible_rectangle_left";
                break;
            case GlassType.Square:
                glassPrefab = "collectible_square";
                break;
            case GlassType.Special:
                glassPrefab = "collectible_special";
                break;
            }

            if (glassPrefab != null)
            {
                // In the load callback the child is moved to the group's centre, and the mesh is
                // scaled to the group's size; when the group is taller than wide, the sizes are
                // swapped and the mesh is turned 270 degrees, e.g. a 1x2 group gets scale (2,1,1)
                // and the rotation.
                PrefabLoader.InstantiateOnObject(groupData.collectible, glassPrefab, (GameObject loadedObject) => {
                    var meshRenderer = loadedObject.GetComponentInChildren<MeshRenderer>();

                    loadedObject.transform.localPosition = new Vector3((glassMsg.width - 1) * 0.5f, (glassMsg.height - 1) * -0.5f, 0.0f);
                    if (glassMsg.width < glassMsg.height)
                    {
                        meshRenderer.transform.localScale = new Vector3(glassMsg.height, glassMsg.width, 1.0f);
                        meshRenderer.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 270.0f);
                    }
                    else
                    {
                        meshRenderer.transform.localScale = new Vector3(glassMsg.width, glassMsg.height, 1.0f);
                    }
                });
            }

            // Registered by group id, so callers can read the record back right away.
            _groupData.Add(glassMsg.groupId, groupData);
        }

        /// <summary>
        /// Runs in two phases. First it lists every candidate cell where each requested shape fits,
        /// in either orientation, over candidate cells only. Then it makes up to 1000 shuffled
        /// greedy passes that each place pieces without overlap, and keeps the pass that placed the
        /// most. Finally it creates those groups and rewrites the covered slots' glass properties.
        /// </summary>
        private void AddRandomCollectibles(Dictionary<GlassDescriptorMessage, int> collectiblesToAdd, int highestGroupId, Belsavel.Puzzle.IPuzzleBoard board)
        {
            var availableSlotsToStart = new Dictionary<GlassDescriptorMessage, List<IntVector2>>();
            List<GlassToAddItem> gitems = null;
            const int numAttempts = 1000;

            var collectibleCounts = new List<GlassDescriptorMessage>();
            // Expands each requested shape into its count of list entries, e.g. a value of 3 adds
            // three entries.
            foreach (var kvp in collectiblesToAdd) {
                for (int x = 0; x < kvp.Value; x++)
                    collectibleCounts.Add(kvp.Key);

                foreach (var p in _blankGlassSlots) {
                    // Non-square shapes are also tried rotated; a square's two orientations are
                    // the same.
                    int numOrientations = kvp.Key.width != kvp.Key.height ? 2 : 1; // everything except squares have a alternate orientation, rotate 90 deg

                    for (int i = 0; i < numOrientations; ++i) {
                        bool fitsInGridLocation = true;

                        var item = new GlassDescriptorMessage();
                        if (i == 0) {
                            item.width = kvp.Key.width;
                            item.height = kvp.Key.height;
                        } else {
                            item.width = kvp.Key.height;
                            item.height = kvp.Key.width;
                        }

                        for (int x = 0; x < item.width; x++) {
                            for (int y = 0; y < item.height; y++) {
                                // The fit test covers the whole rectangle from p, e.g. a 2x1 at
                                // (3,4) needs (3,4) and (4,4) to be candidate cells; break only
                                // leaves the y loop, but the flag stays false.
                                if (!_blankGlassSlots.Contains(VectorForCoordinates(p.x + x, p.y + y))) {
                                    fitsInGridLocation = false;
                                    break;
                                }
                            }
                        }

                        if (!fitsInGridLocation)
                            continue;

                        List<IntVector2> availableVectorsForCurrentDescriptor;
                        availableSlotsToStart.TryGetValue(item, out availableVectorsForCurrentDescriptor);
                        if (null == availableVectorsForCurrentDescriptor)
                        {
                            availableVectorsForCurrentDescriptor = new List<IntVector2>();
                            availableSlotsToStart.Add(item, availableVectorsForCurrentDescriptor);
                        }

                        // Start cells are keyed by the oriented size, so a rotated shape has its
                        // own list of starts.
                        availableVectorsForCurrentDescriptor.Add(p);
                    }
                }
            }

            // One descriptor is reused as the lookup key and overwritten with each orientation
            // before use.
            var currentDescriptor = new GlassDescriptorMessage();
            for (int attempt = 0; attempt < numAttempts; attempt++)
            {
                var tryGitems = new List<GlassToAddItem>();
                // Each pass starts from all candidate cells free and from ids just above the
                // level's groups.
                var avaliableSlots = new List<IntVector2>(_blankGlassSlots);
                int lastGroupId = highestGroupId + 1;

                collectibleCounts.Shuffle();
                foreach (var count in collectibleCounts) {
                    bool addedToGrid = false;
                    int numOrientationsToTry = count.width != count.height ? 2 : 1;

                    // A random orientation is tried first, and the other only if the first places
                    // nothing.
                    int firstDescriptorOrientation = UnityEngine.Random.value > 0.5f ? 1 : 0;
                    for (int orientation = 0; orientation < numOrientationsToTry; ++orientation) {

                        if (orientation == firstDescriptorOrientation) {
                            currentDescriptor.width = count.width;
                            currentDescriptor.height = count.height;
                        } else {
                            currentDescriptor.width = count.height;
                            currentDescriptor.height = count.width;
                        }

                        List<IntVector2> availableLocationsForDescriptor;
                        availableSlotsToStart.TryGetValue(currentDescriptor, out availableLocationsForDescriptor);
                        if (null == availableLocationsForDescriptor)
                            continue;

                        // Copied before shuffling, so each pass takes its own random order over
                        // the shared start list.
                        availableLocationsForDescriptor = new List<IntVector2>(availableLocationsForDescriptor);
                        availableLocationsForDescriptor.Shuffle();

                        foreach (var glassPosition in availableLocationsForDescriptor) {
                            bool fitsInGridLocation = true;
                            for (int x = 0; x < currentDescriptor.width; x++) {
                                for (int y = 0; y < currentDescriptor.height; y++) {
                                    // Checked against this pass's free cells, so pieces placed
                                    // earlier in the pass block overlaps.
                                    if (!avaliableSlots.Contains(VectorForCoordinates(glassPosition.x + x, glassPosition.y + y))) {
                                        fitsInGridLocation = false;
                                        break;
                                    }
                                }
                            }
                            if (!fitsInGridLocation)
                                continue;

                            var tileSlot = new TileSlotPropertyGlassMessage();
                            tileSlot.width = currentDescriptor.width;
                            tileSlot.height = currentDescriptor.height;

                            // Integer division picks the type: 2x2 is Square; 2x1, 1x2 and 4x2 are
                            // Rectangle; 3x1 and 3x2 are Special.
                            if (currentDescriptor.width == currentDescriptor.height)
                                tileSlot.glassType = GlassType.Square;
                            else if ((currentDescriptor.width / currentDescriptor.height) == 2 || (currentDescriptor.height / currentDescriptor.width) == 2)
                                tileSlot.glassType = GlassType.Rectangle;
                            else
                                tileSlot.glassType = GlassType.Special;

                            // Ids are consecutive within a pass, so the kept pass has unique ids.
                            tileSlot.groupId = lastGroupId++;
                            // Non-square pieces get a random rotation of 90 or -90.
                            if (tileSlot.glassType != GlassType.Square)
                                tileSlot.rotation = UnityEngine.Random.value < 0.5f ? 90 : -90;

                            var gitem = new GlassToAddItem();
                            gitem.x = glassPosition.x;
                            gitem.y = glassPosition.y;
                            gitem.message = tileSlot;
                            tryGitems.Add(gitem);

                            // The claimed cells are removed from this pass's free list.
                            for (int x = 0; x < tileSlot.width; x++) {
                                for (int y = 0; y < tileSlot.height; y++) {
                                    avaliableSlots.Remove(VectorForCoordinates(glassPosition.x + x, glassPosition.y + y));
                                }
                            }

                            addedToGrid = true;
                            break;
                        }

                        // A piece that fits nowhere is skipped and the pass goes on with the rest,
                        // so a pass may place fewer than requested.
                        if (addedToGrid)
                            break;
                    }
                }

                // this is the first attempt
                // if not all requested items were inserted, this is our next best bet
                if (null == gitems || tryGitems.Count > gitems.Count)
                {
                    // A pass replaces the kept one only if it placed strictly more pieces; a pass
                    // that places every piece ends the search.
                    gitems = tryGitems;
                    if (tryGitems.Count == collectibleCounts.Count) {
                        // we are done
                        break;
                    }
                }
            }

            foreach (var gitem in gitems)
            {
                // Creates the group record and collectible at the piece's origin cell.
                AddGroupForMessage(gitem.message, gitem.x, gitem.y);

                // update tile slots to have correct collectibles
                for (int x = gitem.x; x < gitem.x + gitem.message.width; x++) {
                    for (int y = gitem.y; y < gitem.y + gitem.message.height; y++) {
                        var tileSlot = board.SlotAtPosition<TileSlot>(x, y);

                        // Every covered cell came from the candidate cells, so each has a glass
                        // property; it is given the new group id and type.
                        TileSlotPropertyGlass props = tileSlot.Property<TileSlotPropertyGlass>(TileSlotPropertyType.Glass);
                        props.message.groupId = gitem.message.groupId;
                        props.message.glassType = gitem.message.glassType;

                        var groupData = _groupData[gitem.message.groupId];
                        // Every covered cell joins the group's slots, whatever its glass count, so
                        // collection then depends on those counts reaching zero.
                        groupData.slots.Add(IntVector2.Of(tileSlot.X, tileSlot.Y));
                    }
                }
            }
        }
    }
}
