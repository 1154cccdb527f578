/*
 * Serves puzzle level data from a dictionary model keyed by level id. It offers single-level
 * lookup, a sorted id list, unlock checks against a progress dictionary, the furthest unlocked
 * levels, and a grouping of regions by page and of levels by region. Missing model data reads as
 * null from lookups and as empty results from the rest.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Levels;

namespace Belsavel.Puzzle
{
    public class PuzzleLevelDataDictionary : GameContextModel<LevelDataDictionaryMessage, PuzzleLevelDataDictionary>
    {
        public ILevelDataMessage this[int levelId]
        {
            get { return LevelDataForLevel(levelId); }
        }

        /// <summary>
        /// Raw id-to-object map, or null when the model or its inner dictionary is missing.
        /// </summary>
        private Dictionary<int, object> LevelData
        {
            get
            {
                if (Data == null || Data.LevelDataDictionary == null)
                {
                    return null;
                }
                return Data.LevelDataDictionary.data;
            }
        }

        public ILevelDataMessage LevelDataForLevel(int levelId)
        {
            Dictionary<int, object> levelData = LevelData;
            if (levelData == null)
            {
                return null;
            }

            object level;
            levelData.TryGetValue(levelId, out level);
            // Entries that are not ILevelDataMessage read as null, as do unknown ids.
            return level as ILevelDataMessage;
        }

        public List<int> AllLevelIds()
        {
            List<int> levelIds = new List<int>();
            Dictionary<int, object> levelData = LevelData;
            if (levelData != null)
            {
                levelIds.AddRange(levelData.Keys);
            }
            // Ascending, in a new list on each call, so callers may modify it.
            levelIds.Sort();
            return levelIds;
        }

        public bool IsLevelUnlocked(int levelId, PuzzleLevelProgressDictionary levelProgress)
        {
            ILevelDataMessage level = LevelDataForLevel(levelId);
            if (level == null || level.LevelData == null)
            {
                return false;
            }
            // A level with data and no parents is unlocked. Any other level counts as unlocked
            // only when the progress dictionary has progress for that same level id.
            if (level.LevelData.parentIds == null || level.LevelData.parentIds.Count == 0)
            {
                return true;
            }
            return levelProgress != null && levelProgress.HasProgress(levelId);
        }

        /// <summary>
        /// Returns the unlocked levels none of whose children are unlocked, highest id first.
        /// Example: for chain 1 -&gt; 2 -&gt; 3 with progress on 2 only, level 1 has unlocked child
        /// 2 and level 2 has locked child 3, so the result is [2].
        /// </summary>
        public List<int> FurthestLevels(PuzzleLevelProgressDictionary levelProgress)
        {
            List<int> furthestLevels = new List<int>();
            foreach (int levelId in AllLevelIds())
            {
                if (!IsLevelUnlocked(levelId, levelProgress))
                {
                    continue;
                }

                bool childUnlocked = false;
                // Non-null here, since IsLevelUnlocked returns true only for a level that has
                // LevelData.
                List<int> childIds = LevelDataForLevel(levelId).LevelData.childIds;
                if (childIds != null)
                {
                    foreach (int childId in childIds)
                    {
                        if (IsLevelUnlocked(childId, levelProgress))
                        {
                            childUnlocked = true;
                            break;
                        }
                    }
                }

                if (!childUnlocked)
                {
                    furthestLevels.Add(levelId);
                }
            }
            furthestLevels.Sort((a, b) => b.CompareTo(a));
            return furthestLevels;
        }

        /// <summary>
        /// pageRegionIds maps each page to its distinct region ids in ascending order.
        /// regionLevelIds maps each region to its level ids, which are ascending because
        /// AllLevelIds is sorted. Example: level 5 on page 1, region 3 and level 6 on page 1,
        /// region 2 give {1: [2, 3]} and {3: [5], 2: [6]}.
        /// </summary>
        public void LevelHierarchy(out Dictionary<int, List<int>> pageRegionIds, out Dictionary<int, List<int>> regionLevelIds)
        {
            pageRegionIds = new Dictionary<int, List<int>>();
            regionLevelIds = new Dictionary<int, List<int>>();

            foreach (int levelId in AllLevelIds())
            {
                LevelDataMessage level = LevelDataForLevel(levelId).LevelData;
                if (level == null)
                {
                    continue;
                }

                List<int> regionIds;
                if (!pageRegionIds.TryGetValue(level.pageId, out regionIds))
                {
                    regionIds = new List<int>();
                    pageRegionIds[level.pageId] = regionIds;
                }
                if (!regionIds.Contains(level.regionId))
                {
                    regionIds.Add(level.regionId);
                    regionIds.Sort();
                }

                List<int> levelIds;
                if (!regionLevelIds.TryGetValue(level.regionId, out levelIds))
                {
                    levelIds = new List<int>();
                    regionLevelIds[level.regionId] = levelIds;
                }
                levelIds.Add(levelId);
            }
        }
    }
}
