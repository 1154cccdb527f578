/*
 * Protobuf change event with no payload beyond the required shared envelope in field 1, which the
 * constructor creates up front.
 */
namespace Belsavel.Game.ChangeEvents {
	using ProtoBuf;
	using Belsavel.Core.ChangeEvents;
	using Belsavel.Core.Protobuf;
	using Belsavel.Core;
	
	[ProtoContract()]
	public class DeclinedFBConnectChangeEventMessage : ProtobufMessage, IChangeEvent{
		[ProtoMember(1, IsRequired = true, Name = @"changeEventMessage")]
		public ChangeEventMessage ChangeEventMessage { get; private set; }

		public DeclinedFBConnectChangeEventMessage() {
			this.ChangeEventMessage = new ChangeEventMessage();
		}
	}
}
