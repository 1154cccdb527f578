/*
 * Protobuf change event carrying frame-rate statistics: an average frame rate, its deviation, the
 * number of samples behind them, and a zoom level at tags 2 to 5. The constructor creates the
 * ChangeEventMessage. Tag 1 is marked IsRequired, so protobuf-net writes it on every
 * serialization.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class DevicePerformanceStatsChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        public DevicePerformanceStatsChangeEventMessage()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public float averageFrameRate;

        [ProtoMember(3)]
        public float frameRateDeviation;

        [ProtoMember(4)]
        public int numberOfSamples;

        [ProtoMember(5)]
        public float zoomLevel;
    }
}
