// Stand-in for the game server behind api.php: the one user's state and the change events applied to it.
using System.Collections.Generic;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.GameContext;
using Belsavel.PerformanceTracking.ChangeEvents;
using Belsavel.Core.Protobuf;

namespace GameServer
{
	public class UserState
	{
		public UserState(Dictionary<string, ProtobufMessage> models)
		{
			Models = models;
			EventLog = new List<string>();
			ConnectionErrors = new List<string>();
			PerformanceReports = new List<string>();
		}

		// The last change event version applied; the client numbers its next event one above.
		public uint ChangeEventVersion { get; set; }
		public Dictionary<string, ProtobufMessage> Models { get; private set; }
		public List<string> EventLog { get; private set; }
		public List<string> ConnectionErrors { get; private set; }
		public List<string> PerformanceReports { get; private set; }

		public UserInfoMessage UserInfo
		{
			get
			{
				ProtobufMessage model;
				Models.TryGetValue("UserInfo", out model);
				IUserInfoMessage userInfo = model as IUserInfoMessage;
				return userInfo != null ? userInfo.UserInfo : null;
			}
		}

		// Null when the events' versions follow the user's version one by one, else what is wrong.
		public string CheckVersions(SelfDescribingProtobufMessage[] changeEvents)
		{
			uint expected = ChangeEventVersion + 1;
			foreach (SelfDescribingProtobufMessage changeEvent in changeEvents)
			{
				uint version = VersionOf(changeEvent);
				if (version != expected)
				{
					return "change event " + ShortName(changeEvent.type) + " has version " + version + ", the server expects " + expected;
				}

				expected++;
			}

			return null;
		}

		public static uint VersionOf(SelfDescribingProtobufMessage changeEvent)
		{
			IChangeEvent contained = Wire.Contained<IChangeEvent>(changeEvent);
			return contained != null && contained.ChangeEventMessage != null ? contained.ChangeEventMessage.version : 0;
		}

		public static string ShortName(string type)
		{
			return type == null ? "(no type)" : type.Substring(type.LastIndexOf('.') + 1);
		}

		// Applies one event, adds the keys of the models it changed and returns what it did.
		public string Apply(SelfDescribingProtobufMessage changeEvent, HashSet<string> changedModels)
		{
			string name = ShortName(changeEvent.type);
			string result;
			UserInfoMessage userInfo = UserInfo;
			switch (name)
			{
				case "SoundSettingsChangeEventMessage":
					SoundSettingsMessage sound = Wire.Contained<SoundSettingsChangeEventMessage>(changeEvent).soundSettings ?? new SoundSettingsMessage();
					result = "effects " + OnOff(sound.isEffectsSoundEnabled) + ", music " + OnOff(sound.isMusicSoundEnabled);
					if (userInfo != null)
					{
						userInfo.settings.soundSettings = sound;
						changedModels.Add("UserInfo");
					}
					break;
				case "NotificationSettingsChangeEventMessage":
					NotificationSettingsMessage notifications = Wire.Contained<NotificationSettingsChangeEventMessage>(changeEvent).notificationSettings ?? new NotificationSettingsMessage();
					result = "local notifications " + OnOff(notifications.isAllLocalNotificationEnabled);
					if (userInfo != null)
					{
						userInfo.settings.notificationSettings = notifications;
						changedModels.Add("UserInfo");
					}
					break;
				case "ConnectionErrorChangeEventMessage":
					result = Wire.Contained<ConnectionErrorChangeEventMessage>(changeEvent).identifier;
					ConnectionErrors.Add(result);
					break;
				case "DevicePerformanceStatsChangeEventMessage":
					DevicePerformanceStatsChangeEventMessage stats = Wire.Contained<DevicePerformanceStatsChangeEventMessage>(changeEvent);
					result = "fps " + stats.averageFrameRate + " +-" + stats.frameRateDeviation + " over " + stats.numberOfSamples + " samples, zoom " + stats.zoomLevel;
					PerformanceReports.Add(result);
					break;
				case "PerformanceTrackingChangeEventMessage":
					PerformanceTrackingChangeEventMessage tracking = Wire.Contained<PerformanceTrackingChangeEventMessage>(changeEvent);
					result = "fps " + (tracking.fpsSample != null ? tracking.fpsSample.fpsAvg.ToString() : "-");
					if (tracking.loadTimes != null)
					{
						foreach (var loadTime in tracking.loadTimes)
						{
							result += ", " + loadTime.identifier + " " + loadTime.loadTimeMS + " ms";
						}
					}
					PerformanceReports.Add(result);
					break;
				default:
					result = "recorded, not applied";
					break;
			}

			ChangeEventVersion = VersionOf(changeEvent);
			EventLog.Add("v" + ChangeEventVersion + " " + name + ": " + result);
			return result;
		}

		private static string OnOff(bool on)
		{
			return on ? "on" : "off";
		}
	}
}
