/*
 * A protobuf dictionary of grant schedules keyed by string, where each value is an int-keyed
 * threshold schedule.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;


namespace Belsavel.Items
{
	[ProtoContractTemplate]
	[Serializable]
	public class ItemGrantSchedulesMessage : ProtobufDictionary<String, ItemGrantScheduleMessage>
	{
		public ItemGrantSchedulesMessage()
			: base()
		{
		}
	}
}
