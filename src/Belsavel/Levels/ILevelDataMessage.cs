/*
 * Contract for messages that wrap a LevelDataMessage, as read by the puzzle level lookups.
 */
namespace Belsavel.Levels
{
    public interface ILevelDataMessage
    {
        LevelDataMessage LevelData { get; }
    }
}
