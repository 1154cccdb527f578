/*
 * Two-step board preparation for a level: SetupBoard, called by PuzzleBoard.SetupForLevel, and
 * FillBoard.
 */
using Belsavel.Levels;

namespace Belsavel.Puzzle
{
    public interface IBoardInitializer
    {
        void SetupBoard(ILevelDataMessage levelData, IPuzzleBoard board);
        void FillBoard(ILevelDataMessage levelData, IPuzzleBoard board);
    }
}
