/*
 * Contract for messages that wrap a LevelsLeaderboardFriendMessage.
 */
namespace Belsavel.Levels
{
	public interface ILevelsLeaderboardFriendMessage
	{
		LevelsLeaderboardFriendMessage FriendMessage { get; }
	}
}
