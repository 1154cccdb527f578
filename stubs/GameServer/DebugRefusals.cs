// Stand-in for the game server behind api.php: the change events it refuses with a sync error, as the debug panel's forced sync error expects.
using System.Linq;
using Belsavel.Core.Protobuf;

namespace GameServer
{
	public static class DebugRefusals
	{
		// Null when every event may be applied, else why the server refuses them: a skipped quest task of no quest (ChangeEventController.DebugForceSyncError sends quest -1).
		public static string Check(SelfDescribingProtobufMessage[] changeEvents)
		{
			return changeEvents.Select(e => Wire.Contained<Belsavel.Core.ChangeEvents.SkipQuestTaskChangeEventMessage>(e)).Any(skip => skip != null && skip.questId < 0) ? "a skipped quest task of no quest" : null;
		}
	}
}
