/*
 * Creates new level progress messages.
 */
using Belsavel.Levels;

namespace Belsavel.Puzzle
{
    public interface ILevelProgressFactory
    {
        ILevelProgressMessage MakeLevelProgress();
    }
}
