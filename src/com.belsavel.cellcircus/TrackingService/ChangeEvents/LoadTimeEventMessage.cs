/*
 * Protobuf record of one timed load: the key it was timed under, elapsed milliseconds, whether it
 * hit the tracking limit rather than being ended, and whether it was marked as the first launch.
 */
using System;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.PerformanceTracking.ChangeEvents
{
	[Serializable]
	[ProtoContract]
	public class LoadTimeEventMessage : ProtobufMessage
	{
		[ProtoMemberAttribute(1)]
		public string identifier;

		[ProtoMemberAttribute(2)]
		public long loadTimeMS;
		
		[ProtoMemberAttribute(3)]
		public bool timedOut;
		
		[ProtoMemberAttribute(4)]
		public bool isFirstLaunch;

		public LoadTimeEventMessage() {}

		public LoadTimeEventMessage(string id, long loadTime, bool timedOut, bool isFirstLaunch)
		{
			this.identifier = id;
			this.loadTimeMS = loadTime;
			this.timedOut = timedOut;
			this.isFirstLaunch = isFirstLaunch;
		}
	}
}
