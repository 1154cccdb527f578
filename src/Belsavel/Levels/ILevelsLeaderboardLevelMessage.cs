/*
 * Contract for messages that wrap a LevelsLeaderboardLevelMessage.
 */
namespace Belsavel.Levels
{
	public interface ILevelsLeaderboardLevelMessage
	{
		LevelsLeaderboardLevelMessage LevelMessage { get; }
	}
}
