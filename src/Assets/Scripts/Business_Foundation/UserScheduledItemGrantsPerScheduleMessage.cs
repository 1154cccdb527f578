/*
 * A protobuf dictionary, keyed by threshold id, of the item quantities granted to the user within
 * one schedule.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;


namespace Belsavel.Items
{
	[ProtoContractTemplate]
	[Serializable]
	public class UserScheduledItemGrantsPerScheduleMessage : ProtobufDictionary<int, UserScheduledItemGrantPerThresholdMessage>
	{
		public UserScheduledItemGrantsPerScheduleMessage()
			: base()
		{
		}
	}
}
