/*
 * Contract for messages that wrap a LevelProgressMessage, as made by ILevelProgressFactory.
 */
namespace Belsavel.Levels
{
    public interface ILevelProgressMessage
    {
        LevelProgressMessage LevelProgress { get; }
    }
}
