/*
 * Protobuf payload for one flushed frame-rate summary: average, population standard deviation and
 * minimum, plus parallel arrays of bucket upper edges, sample counts per bucket and seconds spent
 * per bucket.
 */
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.PerformanceTracking.ChangeEvents
{
	[ProtoContract]
	public class FPSSampleMessage : ProtobufMessage
	{
		[ProtoMemberAttribute(1)]
		public float fpsAvg;
		
		[ProtoMemberAttribute(2)]
		public float fpsStdDeviation;
		
		[ProtoMemberAttribute(3)]
		public float fpsMin;

		[ProtoMemberAttribute(4)]
		public int[] fpsBuckets;
		
		[ProtoMemberAttribute(5)]
		public int[] fpsBucketCounts;

		[ProtoMemberAttribute(6)]
		public float[] fpsBucketTimes;
	}
}
