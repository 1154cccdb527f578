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
            if (level.LevelData.parentIds == null || level.LevelData.parentIds.Count == 0)
            {
                return true;
            }
            return levelProgress != null && levelProgress.HasProgress(levelId);
        }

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
    }
}
