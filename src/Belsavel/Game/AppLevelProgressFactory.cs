/*
 * Factory that gives each call a new AppLevelProgressMessage.
 */
using Belsavel.Levels;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
    public class AppLevelProgressFactory : ILevelProgressFactory
    {
        public ILevelProgressMessage MakeLevelProgress()
        {
            return new AppLevelProgressMessage();
        }
    }
}
