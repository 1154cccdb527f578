/*
 * Contract for messages that wrap a LevelDataDictionaryMessage.
 */
namespace Belsavel.Levels
{
    public interface ILevelDataDictionaryMessage
    {
        LevelDataDictionaryMessage LevelDataDictionary { get; }
    }
}
