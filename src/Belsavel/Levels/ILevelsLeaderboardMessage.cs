/*
 * Contract for messages that wrap a LevelsLeaderboardMessage.
 */
namespace Belsavel.Levels
{
	public interface ILevelsLeaderboardMessage
	{
		LevelsLeaderboardMessage LeaderboardMessage { get; }
	}
}
