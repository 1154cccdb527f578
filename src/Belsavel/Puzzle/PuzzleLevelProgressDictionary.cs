/*
 * Reads and updates per-level progress, a high score and stars, kept in the game context data and
 * keyed by level id. Each method goes through ProgressData, which is null until the data and its
 * dictionary exist, and treats that case as having no progress. Values are stored as objects and
 * read back with a cast, so a value of another type counts as no progress. Updates only ever raise
 * a score or star count. UnlockLevels adds empty entries for the children of levels that have
 * earned a star, and new entries need LevelProgressFactory to be set.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Levels;

namespace Belsavel.Puzzle
{
    public class PuzzleLevelProgressDictionary : GameContextModel<ILevelProgressDictionaryMessage, PuzzleLevelProgressDictionary>
    {
        public ILevelProgressFactory LevelProgressFactory { get; set; }

        private Dictionary<int, object> ProgressData
        {
            get
            {
                if (Data == null || Data.LevelProgressDictionary == null)
                {
                    return null;
                }
                return Data.LevelProgressDictionary.data;
            }
        }

        public ILevelProgressMessage LevelProgressForLevel(int levelId)
        {
            Dictionary<int, object> progressData = ProgressData;
            if (progressData == null)
            {
                return null;
            }

            object progress;
            // TryGetValue leaves progress null for an absent id, and the as-cast also turns a
            // value of any other type into null.
            progressData.TryGetValue(levelId, out progress);
            return progress as ILevelProgressMessage;
        }

        public bool HasProgress(int levelId)
        {
            ILevelProgressMessage progress = LevelProgressForLevel(levelId);
            return progress != null && progress.LevelProgress != null;
        }

        public int StarsForLevel(int levelId)
        {
            ILevelProgressMessage progress = LevelProgressForLevel(levelId);
            if (progress == null || progress.LevelProgress == null)
            {
                return 0;
            }
            return progress.LevelProgress.stars;
        }

        /// <summary>
        /// Values only go up: score 500 against a high score of 800 leaves 800, and 3 stars over 2
        /// becomes 3. A missing entry is created only when the factory is set and stars is not
        /// negative.
        /// </summary>
        public void UpdateLevelProgressForLevel(int levelId, int score, int stars)
        {
            Dictionary<int, object> progressData = ProgressData;
            if (progressData == null)
            {
                return;
            }

            ILevelProgressMessage progress = LevelProgressForLevel(levelId);
            if (progress == null || progress.LevelProgress == null)
            {
                if (LevelProgressFactory == null || stars < 0)
                {
                    return;
                }
                progress = LevelProgressFactory.MakeLevelProgress();
                // The new entry goes into the live dictionary, so from here on it is part of Data.
                progressData[levelId] = progress;
            }

            LevelProgressMessage levelProgress = progress.LevelProgress;
            if (score > levelProgress.highScore)
            {
                levelProgress.highScore = score;
            }
            if (stars > levelProgress.stars)
            {
                levelProgress.stars = stars;
            }
        }

        /// <summary>
        /// Each child of a level with at least one star gets an entry if it has none, and
        /// HasProgress then reports it. If level 1 has 2 stars and children {2, 3}, and level 2
        /// already has progress, only level 3 gets a new entry. Levels without stars, level data or
        /// child ids are skipped.
        /// </summary>
        public void UnlockLevels(PuzzleLevelDataDictionary levelDataDictionary)
        {
            if (levelDataDictionary == null)
            {
                return;
            }

            foreach (int levelId in levelDataDictionary.AllLevelIds())
            {
                if (StarsForLevel(levelId) <= 0)
                {
                    continue;
                }

                ILevelDataMessage level = levelDataDictionary.LevelDataForLevel(levelId);
                if (level == null || level.LevelData == null || level.LevelData.childIds == null)
                {
                    continue;
                }

                foreach (int childId in level.LevelData.childIds)
                {
                    if (!HasProgress(childId))
                    {
                        // Stars 0 passes the stars < 0 check, so the entry is created whenever the
                        // factory is set.
                        UpdateLevelProgressForLevel(childId, 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from 0, so with no entries or only non-positive high scores the result is 0.
        /// </summary>
        public int MaxHighScore()
        {
            int maxHighScore = 0;
            Dictionary<int, object> progressData = ProgressData;
            if (progressData == null)
            {
                return maxHighScore;
            }

            foreach (object value in progressData.Values)
            {
                ILevelProgressMessage progress = value as ILevelProgressMessage;
                if (progress != null && progress.LevelProgress != null && progress.LevelProgress.highScore > maxHighScore)
                {
                    maxHighScore = progress.LevelProgress.highScore;
                }
            }
            return maxHighScore;
        }

        /// <summary>
        /// Only positive star counts are added, and values of the wrong type or without level
        /// progress are ignored.
        /// </summary>
        public int TotalStars()
        {
            int totalStars = 0;
            Dictionary<int, object> progressData = ProgressData;
            if (progressData == null)
            {
                return totalStars;
            }

            foreach (object value in progressData.Values)
            {
                ILevelProgressMessage progress = value as ILevelProgressMessage;
                if (progress != null && progress.LevelProgress != null && progress.LevelProgress.stars > 0)
                {
                    totalStars += progress.LevelProgress.stars;
                }
            }
            return totalStars;
        }
    }
}
