// Stand-in for the game server behind api.php: reads field 1 of any request body, its RequestMessage.
using Belsavel.Core.API;
using ProtoBuf;

namespace GameServer
{
	[ProtoContract]
	public class RequestEnvelope
	{
		[ProtoMember(1)]
		public RequestMessage requestMessage;
	}
}
