/*
 * Protobuf change event for buying an item: item id, quantity and quantity type. Field 1 is the
 * required shared event envelope, which the constructor creates so a new message is never missing
 * it.
 */
namespace Belsavel.Game.ChangeEvents {
	using ProtoBuf;
	using Belsavel.Core.ChangeEvents;
	using Belsavel.Core.Protobuf;
	using Belsavel.Core;
	
	[ProtoContract()]
	public class AppBuyItemChangeEventMessage : ProtobufMessage, IChangeEvent{
		[ProtoMember(1, IsRequired = true, Name = @"changeEventMessage")]
		public ChangeEventMessage ChangeEventMessage { get; private set; }

		[ProtoMember(2)]
		public int itemId = default(int);

		[ProtoMember(3)]
		public int quantity = default(int);

		[ProtoMember(4)]
		public int itemQuantityType = default(int);

		public AppBuyItemChangeEventMessage() {
			this.ChangeEventMessage = new ChangeEventMessage();
		}
	}
}
