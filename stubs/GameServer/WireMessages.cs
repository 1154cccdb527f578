// Stand-in for the game server behind api.php: the server's own view of the messages whose client classes it does not need.
using Belsavel.Core.API;
using Belsavel.Core.GameContext;
using Belsavel.PerformanceTracking.ChangeEvents;
using ProtoBuf;

namespace GameServer
{
	// Field 1 of every request body is the RequestMessage.
	[ProtoContract]
	public class RequestEnvelope
	{
		[ProtoMember(1)]
		public RequestMessage requestMessage;
	}

	[ProtoContract]
	public class LoginRequest
	{
		[ProtoMember(2)]
		public string systemDataVersion;

		[ProtoMember(3)]
		public string systemDataPatchId;
	}

	// The fields of the client's GameContextMessage.
	[ProtoContract]
	public class GameContextWire
	{
		[ProtoMember(1)]
		public string systemDataVersion;

		[ProtoMember(2)]
		public string contentCdnVersion;

		[ProtoMember(3)]
		public string cdnVersion;

		[ProtoMember(4)]
		public uint changeEventVersion;

		[ProtoMember(13)]
		public string systemDataPatchId;
	}

	// Field 1 of every change event is its ChangeEventMessage.
	[ProtoContract]
	public class ChangeEventWire
	{
		[ProtoMember(1)]
		public uint version;

		[ProtoMember(2)]
		public long time;
	}

	[ProtoContract]
	public class ChangeEventHeader
	{
		[ProtoMember(1)]
		public ChangeEventWire changeEventMessage;
	}

	[ProtoContract]
	public class SoundSettingsEvent
	{
		[ProtoMember(2)]
		public SoundSettingsMessage soundSettings;
	}

	[ProtoContract]
	public class NotificationSettingsEvent
	{
		[ProtoMember(2)]
		public NotificationSettingsMessage notificationSettings;
	}

	[ProtoContract]
	public class ConnectionErrorEvent
	{
		[ProtoMember(2)]
		public string identifier;
	}

	[ProtoContract]
	public class DevicePerformanceStatsEvent
	{
		[ProtoMember(2)]
		public float averageFrameRate;

		[ProtoMember(3)]
		public float frameRateDeviation;

		[ProtoMember(4)]
		public int numberOfSamples;

		[ProtoMember(5)]
		public float zoomLevel;
	}

	[ProtoContract]
	public class PerformanceTrackingEvent
	{
		[ProtoMember(2)]
		public FPSSampleMessage fpsSample;

		[ProtoMember(3)]
		public LoadTimeEventMessage[] loadTimes;
	}
}
