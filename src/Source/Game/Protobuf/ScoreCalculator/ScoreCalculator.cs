/*
 * Tracks the score for a level through the static ScoreUpdated event. Any code can raise it with
 * points, and each subscribed calculator adds them to Score and signals a puzzle update.
 * SetupForLevel subscribes, zeroes the score and sorts the target scores; Reset unsubscribes.
 * Stars then counts how many of the sorted targets the score has reached.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Puzzle;


namespace Belsavel.Game
{
[Serializable()]
    public class ScoreCalculator : IScoreCalculator 
    {
        public enum ScoreType
        {
            None = 0,
            Boost = 1,
            NormalRemoval = 2,
            PropertyDamage = 3,
            PropertyRemoval = 4,
            Recipe = 5,
            RecipeProperty = 6,
            Special = 7,
            EndGameBonusMove = 8
        }

        /// <summary>
        /// Static, so every subscribed calculator receives every update.
        /// </summary>
        public static event Action<int> ScoreUpdated;
        
        /// <summary>
        /// Converts the score type into points through AppConstants before raising the event.
        /// </summary>
        public static void TriggerScoreUpdatedForType(ScoreType scoreType) 
        { 
            if (ScoreUpdated != null) ScoreUpdated(Singleton<AppConstants>.Instance.ScoreForScoreType(scoreType)); 
        }

        public static void TriggerScoreUpdated(int score) 
        { 
            if (ScoreUpdated != null) ScoreUpdated(score); 
        }
        
        List<int> _targetScores = null;
        
        /// <summary>
        /// Calls Initialize, so calling it again without Reset adds a second subscription, and each
        /// event is then counted twice.
        /// </summary>
        public void SetupForLevel(AppLevelMessage message) {
            Initialize();
            Score = 0;
            _targetScores = new List<int>(message.targetScores);
            _targetScores.Sort();
        }
        
        public int Score {get;set;}
        /// <summary>
        /// Requires SetupForLevel to have run first. Returns the index of the first target not yet
        /// reached, or 3 once all are reached. For example, targets 1000, 3000 and 5000 with score
        /// 3200 give 2.
        /// </summary>
        public int Stars
        {
            get 
            {
                for (int i=0; i<_targetScores.Count; i++) {
                    if (Score < _targetScores[i]) {
                        return i;
                    }
                }
                return 3;
            }
        }
        
        #region IScoreCalculator implementation
        public void Initialize ()
        {
            ScoreUpdated += OnScoreUpdate;
        }
        
        public void Reset ()
        {
            ScoreUpdated -= OnScoreUpdate;
        }

        public List<int> TargetScores()
        {
            return null;
        }

        public void OnScoreUpdate(int score)
        {
            this.Score += score;
            AppGameController.TriggerPuzzleGameUpdated();
        }
        
        #endregion
    }
}
