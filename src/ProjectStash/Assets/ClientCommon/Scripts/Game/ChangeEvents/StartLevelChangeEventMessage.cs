/*
 * Protobuf change event recording which level was started, wrapped in the required shared envelope
 * that the constructor creates.
 */
namespace Belsavel.Game.ChangeEvents {
	using ProtoBuf;
	using Belsavel.Core.ChangeEvents;
	using Belsavel.Core.Protobuf;
	using Belsavel.Core;
	
	[ProtoContract()]
	public class StartLevelChangeEventMessage : ProtobufMessage, IChangeEvent{
		[ProtoMember(1, IsRequired = true, Name = @"changeEventMessage")]
		public ChangeEventMessage ChangeEventMessage { get; private set; }
		
		[ProtoMember(2)]
		public int levelNumber = default(int);

		public StartLevelChangeEventMessage() {
			this.ChangeEventMessage = new ChangeEventMessage();
		}
	}
}
