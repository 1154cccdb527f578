/*
 * Tracks a score and a star count against target scores, with initialize and reset calls.
 */
using System.Collections.Generic;

namespace Belsavel.Puzzle
{
    public interface IScoreCalculator
    {
        int Score { get; set; }
        int Stars { get; }
        void Initialize();
        void Reset();
        List<int> TargetScores();
    }
}
