/*
 * Carries one scheduled item grant (schedule key, threshold id, item id and quantity) as a
 * protobuf change event. The four-argument constructor fills it and attaches a new
 * ChangeEventMessage, and the empty constructor serves deserialization.
 */
using System;
using ProtoBuf;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;

namespace Belsavel.Items.ChangeEvents
{
	[Serializable]
	[ProtoContract]
	public class GrantScheduledItemChangeEventMessage : ProtobufMessage, IChangeEvent
	{
		public GrantScheduledItemChangeEventMessage() : base()
		{
		}

		public GrantScheduledItemChangeEventMessage(string scheduleKey, int thresholdId, int itemId, int quantity) : this()
		{
			ChangeEventMessage = new ChangeEventMessage();
			this.scheduleKey = scheduleKey;
			this.thresholdId = thresholdId;
			this.itemId = itemId;
			this.quantity = quantity;
		}

		/// <summary>
		/// Tags 1 to 5 fix the wire layout, so renumbering them breaks reading of messages that
		/// were already serialized.
		/// </summary>
		[ProtoMember(1, IsRequired = true, Name = "changeEventMessage")]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

		[ProtoMember(2)]
		public string scheduleKey;
		
		[ProtoMember(3)]
		public int thresholdId;

		[ProtoMember(4)]
		public int itemId;
		
		[ProtoMember(5)]
		public int quantity;
	}
}
