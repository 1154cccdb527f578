/*
 * Contract for messages that wrap a LevelProgressDictionaryMessage.
 */
namespace Belsavel.Levels
{
    public interface ILevelProgressDictionaryMessage
    {
        LevelProgressDictionaryMessage LevelProgressDictionary { get; }
    }
}
