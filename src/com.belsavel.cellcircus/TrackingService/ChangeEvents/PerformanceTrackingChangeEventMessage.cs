/*
 * Protobuf change event that bundles one frame-rate summary and any load-time records under a
 * ChangeEventMessage header.
 */
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.PerformanceTracking.ChangeEvents
{
	[ProtoContract]
	public class PerformanceTrackingChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
	{
		[ProtoMemberAttribute(1, Name = "changeEventMessage")]
		public ChangeEventMessage ChangeEventMessage { get; set; }

		[ProtoMemberAttribute(2)]
		public FPSSampleMessage fpsSample;

		[ProtoMemberAttribute(3)]
		public LoadTimeEventMessage[] loadTimes;

		public PerformanceTrackingChangeEventMessage() : base ()
		{
		}

		/// <summary>
		/// The parameterless constructor leaves the header null; this one creates a fresh header,
		/// while either payload may still be null.
		/// </summary>
		public PerformanceTrackingChangeEventMessage(FPSSampleMessage fpsData, LoadTimeEventMessage[] loadTimeData) : base ()
		{
			this.ChangeEventMessage = new ChangeEventMessage();
			this.fpsSample = fpsData;
			this.loadTimes = loadTimeData;
		}
	}
}
