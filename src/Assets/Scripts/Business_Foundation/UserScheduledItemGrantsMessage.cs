/*
 * A protobuf dictionary, keyed by schedule key, of the user's grants for each schedule.
 * UserScheduledItemGrantList uses it as its Data.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;


namespace Belsavel.Items
{
	[ProtoContractTemplate]
	[Serializable]
	public class UserScheduledItemGrantsMessage : ProtobufDictionary<string, UserScheduledItemGrantsPerScheduleMessage>
	{
		public UserScheduledItemGrantsMessage()
			: base()
		{
		}
	}
}
