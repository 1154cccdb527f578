/*
 * Bridges the game's tracking categories to a native S8Log library. On Awake it copies the cacert
 * text resource to persistent storage, adds a network appender to the root category, and builds
 * pipe-separated standard and extended track id strings from device, app and user data; these
 * strings are rebuilt on every game context update. Log preferences, cached in PlayerPrefs, set
 * category priorities. RegisterTracker gives each tracker a category and a schema digest and
 * announces that schema through the schema category, and GetLogMessage builds native messages that
 * callers free with DeleteMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Belsavel.Core;
using Belsavel.Core.AppConstants;
using Belsavel.Core.GameContext;
using Belsavel.Core.Initialization;
using UnityEngine;

namespace Belsavel.S8Log
{
	internal class S8Logger : Singleton<S8Logger>
	{
		private const string CAT_SCHEMA = "com.belsavel.sys.schema";
		private const string NETWORK_APPENDER_NAME = "network";
		private const string CONSOLE_APPENDER_NAME = "console";
		private const string LOG_PREFERENCE_KEY = "logPref";
		private const string NETWORK_APPENDER_URL_QA = "https://qa-log.example";
		private const string NETWORK_APPENDER_URL_PROD = "https://log.example";
		private const int NETWORK_APPENDER_PORT = 3091;

		private const string CACHED_LOG_PATH = "cached_client_logs";

		public const string CAT_IAP = "com.belsavel.prod.iapv2";

		private TrackingPreferenceMessage _logPref;
		/// <summary>
		/// Maps each category name to its registered tracker for GetTrackDataWithCategory; because
		/// Dictionary.Add is used, registering the same name twice throws.
		/// </summary>
		private Dictionary<string, S8LogTracker> _trackerInstanceMap;

		/// <summary>
		/// These are the schema key names that precede each tracker's own keys; the extended list
		/// is the standard list plus four device and user keys.
		/// </summary>
		private List<string> _extendedTrackIdKeys; 
		private List<string> _standardTrackIdKeys;

		private string _extendedTrackId;
		private string _standardTrackId;

		private S8LogEnv _logEnv;
		private string _hostName;
		/// <summary>
		/// Native handle returned when the network appender is added; SetLogEnv passes it to the
		/// native URL setter, so Initialize adds the appender before its first SetLogEnv call.
		/// </summary>
		private IntPtr _networkAppender = IntPtr.Zero;

		[DllImport("S8Log")]
		private static extern void SetNonRootCategoryPriorities(int priority);
		
		[DllImport("S8Log")]
		private static extern IntPtr GetLogMessageWithTrackIdAndSchemaMd5(string trackId, string schemaMd5);
		
		[DllImport("S8Log")]
		private static extern IntPtr DeleteLogMessage(IntPtr logMessage);
		
		[DllImport("S8Log")]
		private static extern void AddValueToLogMessage(IntPtr logMessage, String message);
		
		[DllImport("S8Log")]
		private static extern void SetMessageMd5(IntPtr logMessage, string messageMd5);
		
		[DllImport("S8Log")]
		private static extern void SetNetworkAppenderUrl(IntPtr networkAppender, string serverUrl);

		private void Awake()
		{
			GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
			Initialize();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
		}

		private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
		{
			RefreshTrackId();
			// Track ids are rebuilt on every context update, but priorities are reapplied only
			// when the AppConstants key changed and SharedConstants is available.
			if (updatedKeys.ContainsKey("AppConstants") && SharedConstants.IsAvailable())
			{
				SetupWithLogPreference(SharedConstants.Instance.TrackingPreference);	
			}
		}

		private void Initialize()
		{
			
			// Copy the cacert.pem out
			var certPath = Application.persistentDataPath + "/s8bundle.pem";
			// Copied only once, and an existing file is kept; a missing or empty resource leaves
			// no file, but certPath is still handed to the appender.
			if (!File.Exists(certPath))
			{
				var cert = Resources.Load("cacert") as TextAsset;
				if (cert != null && cert.bytes.Length > 0)
				{
					File.WriteAllBytes(certPath, cert.bytes);
				}
			}

			_trackerInstanceMap = new Dictionary<string, S8LogTracker>();

			// Setup the category and appenders
			var rootCategory = Category.GetRoot();
			// The root category starts at EMERG until SetupWithLogPreference applies a stored root
			// priority.
			rootCategory.Priority = PriorityLevel.EMERG;

			

			// Setup the network appender
			_networkAppender = rootCategory.AddNewS8AppenderWithS8Layout(NETWORK_APPENDER_NAME, string.Empty, certPath);

			SetLogEnv(S8LogEnv.S8LogEnvUnset);

			// Configure the schema tracker
			var schemaTracker = Category.GetInstanceWithName(CAT_SCHEMA);
			if (schemaTracker == null)
			{
				Debug.Log("Could not get the schema category");
				return;
			}

			schemaTracker.Priority = PriorityLevel.INFO;
			schemaTracker.UsesExtendedInfo = false;

			_standardTrackIdKeys = new List<string>()
			{
				"Timestamp", 
				"SchemaMd5", 
				"DeviceIdMd5", 
				"AppIndex", 
				"ClientVersion", 
				"ClientPoints", 
				"DeviceType", 
				"UserId", 
				"UserLevel",
				"IsPayer"
			};

			// GetRange over the whole list yields a new list, so appending the extended keys
			// leaves the standard list unchanged.
			_extendedTrackIdKeys = _standardTrackIdKeys.GetRange(0, _standardTrackIdKeys.Count);

			_extendedTrackIdKeys.AddRange(new List<string>
			{
				"DeviceModel",
				"OSVersion",
				"Locale",
				"UserSource"
			});

			RefreshTrackId();

			// Try to use a cached log preference, it should be replaced by the correct one when Initialization finishes
			SetupWithLogPreference(null);
		}

		public void SetupWithEnvironment(S8LogEnv env)
		{
			SetLogEnv(env);
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
			}
		}

		private void SetLogEnv(S8LogEnv env)
		{
			_logEnv = env;

			// S8LogEnvUnset matches no case, so _hostName keeps its previous value; on the first
			// call that value is null, and no URL is set.
			switch (_logEnv)
			{
				case S8LogEnv.S8LogEnvQA:
					_hostName = NETWORK_APPENDER_URL_QA;
					break;
				case S8LogEnv.S8LogEnvProd:
					_hostName = NETWORK_APPENDER_URL_PROD;
					break;
			}

			if (_hostName == null || _hostName.Length <= 0)
			{
				return;
			}

			var serverURL = string.Format("{0}:{1}", _hostName, NETWORK_APPENDER_PORT);

			try
			{
				// DllNotFoundException is swallowed here and around most native calls, so a
				// missing library does not throw out of these methods.
				SetNetworkAppenderUrl(_networkAppender, serverURL);
			}
			catch (DllNotFoundException)
			{
			
			} 
		}

		private void RefreshTrackId()
		{
			var deviceIdMd5Builder = new StringBuilder();
	
			if (DeviceUtils.Instance.Idfa != null)
			{
				deviceIdMd5Builder.Append(DeviceUtils.Instance.Idfa);
			}

			if (DeviceUtils.Instance.Idfv != null)
			{
				deviceIdMd5Builder.Append(DeviceUtils.Instance.Idfv);
			}

			if (DeviceUtils.Instance.Asid != null)
			{
				deviceIdMd5Builder.Append(DeviceUtils.Instance.Asid);	
			}

			if (DeviceUtils.Instance.Adid != null)
			{
				deviceIdMd5Builder.Append(DeviceUtils.Instance.Adid);	
			}

			if (DeviceUtils.Instance.AdvertisingId != null)
			{
				deviceIdMd5Builder.Append(DeviceUtils.Instance.AdvertisingId);
			}

			// The device identifiers that are present are concatenated without separators before
			// EncryptString, so absent ones simply shorten the input.
			var deviceIdMd5 = MD5Utils.EncryptString(deviceIdMd5Builder.ToString());

			var version = AppConfig.Instance.Version;
			var deviceType = DeviceType.DeviceApple;
			// A trailing "g" or "a" on the version selects one of the two other DeviceType values;
			// any other suffix keeps the default.
			if (version.EndsWith("g"))
			{
				deviceType = DeviceType.DeviceAndroid;
			}else if (version.EndsWith("a"))
			{
				deviceType = DeviceType.DeviceAmazon;
			}

			var appIndex = AppConfig.Instance.AppIndex;
			var clientPoints = AppConfig.Instance.Points;

			var userId = 0;
			var userLevel = 0;
			var isPayer = false;
			var userSource = 0;
			
			// Without UserInfo, the user fields stay zero and false, so track ids built before it
			// is available carry no user data.
			if (UserInfo.IsAvailable())
			{
				userId = UserInfo.Instance.Id;
				userLevel = UserInfo.Instance.Level;
				isPayer = UserInfo.Instance.IsPayer;
				userSource = UserInfo.Instance.Source;
			}

			var deviceModel = DeviceUtils.Instance.Model;
			var osVersion = DeviceUtils.Instance.OSVersion;
			var locale = DeviceUtils.Instance.LocaleCode;

			// Fields are joined by "|", and the extended id is the full standard id followed by
			// model, OS version, locale and user source.
			_standardTrackId = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}", 
				deviceIdMd5, appIndex, version, clientPoints, (int)deviceType, userId, userLevel, isPayer);
			_extendedTrackId = string.Format("{0}|{1}|{2}|{3}|{4}",
				_standardTrackId, deviceModel, osVersion, locale, userSource);
		}

		private void SetupWithLogPreference(TrackingPreferenceMessage logPreference)
		{
			// A null argument means the copy cached in PlayerPrefs is used; a non-null one
			// overwrites that cache, so the next launch starts from it.
			if (logPreference == null)
			{
				logPreference = PlayerPrefsX.GetProtobufMessage<TrackingPreferenceMessage>("logPreference");
				if (logPreference == null)
				{
					return;
				}
			}
			else
			{
				PlayerPrefsX.SetProtobufMessage("logPreference", logPreference);
			}
			
			_logPref = logPreference;

			// A root entry wins: it sets the root priority, calls
			// SetNonRootCategoryPriorities(800), and ignores the per-category entries. Otherwise,
			// only categories that already exist receive their entries.
			if (_logPref.HasRootPriority())
			{
				Category.GetRoot().Priority = _logPref.RootPriority;
				try
				{
					SetNonRootCategoryPriorities(800);
				} catch (DllNotFoundException)
				{
				} 
			}else{
				foreach(var pair in _logPref.data)
				{
					var categoryName = pair.Key;
					var category = Category.GetExisting(categoryName);

					if(category != null)
					{
						category.Priority = (S8Log.PriorityLevel) pair.Value.priority;
					}
				}
			}
		}

		public void RegisterTracker(S8LogTracker tracker, string category)
		{
			if (_standardTrackId == null || _extendedTrackId == null)
			{
				RefreshTrackId();
			}

			var cat = Category.GetInstanceWithName(category);

	
			// A category gets its own preference only when a preference is loaded, has no root
			// entry, and lists the category; every other case gives it NOTSET.
			if (_logPref == null || _logPref.HasRootPriority() || !_logPref.HasPriorityForCategory(category))
			{
				cat.Priority = S8Log.PriorityLevel.NOTSET;
			}
			else
			{
				cat.Priority = _logPref.GetPriorityForCategory(category);
			}

			var schemaMd5Builder = new StringBuilder();

			var completeSchemaKeyArr = new List<string>();
			var schemaKeyArr = tracker.SchemaKeyArray;
			
			// The schema is the standard or extended base keys followed by the tracker's keys,
			// concatenated without separators and passed to EncryptString.
			if (tracker.UseExtendedTrackId)
			{
				completeSchemaKeyArr = _extendedTrackIdKeys.GetRange(0, _extendedTrackIdKeys.Count);
			}
			else
			{
				completeSchemaKeyArr = _standardTrackIdKeys.GetRange(0, _standardTrackIdKeys.Count);
			}

			completeSchemaKeyArr.AddRange(schemaKeyArr);

			foreach (var key in completeSchemaKeyArr)
			{
				schemaMd5Builder.Append(key);	
			}

			var schemaMd5 = MD5Utils.EncryptString(schemaMd5Builder.ToString());

			// The metadata records the digest, the kind of track id, and only the tracker's own
			// key count, not the base keys.
			cat.SetMetadata(schemaMd5, tracker.UseExtendedTrackId, schemaKeyArr.Count);

			var catSchema = Category.GetInstanceWithName(CAT_SCHEMA);
			// The schema announcement is built with the standard track id, and its native message
			// is freed right after sending.
			var logMessage = GetLogMessage(completeSchemaKeyArr, schemaMd5, false);

			catSchema.SendInfo(logMessage);

			try
			{
				DeleteLogMessage(logMessage);
			} catch (DllNotFoundException)
			{
			} 

			tracker.category = cat;
			_trackerInstanceMap.Add(category, tracker);
		}

		public void DeleteMessage(IntPtr message)
		{
			DeleteLogMessage(message);
		}

		/// <summary>
		/// Returns a native message that the caller owns and must free through DeleteMessage;
		/// IntPtr.Zero means the native library was not found.
		/// </summary>
		public IntPtr GetLogMessage(List<string> valueArr, string schemaMd5, bool useExtendedTrackId)
		{
			if (_standardTrackId == null || _extendedTrackId == null)
			{
				RefreshTrackId();
			}
		
			var message = IntPtr.Zero;
			try
			{
				if (useExtendedTrackId)
				{
					message = GetLogMessageWithTrackIdAndSchemaMd5(_extendedTrackId, schemaMd5);
				}
				else
				{
					message = GetLogMessageWithTrackIdAndSchemaMd5(_standardTrackId, schemaMd5);
				}
			}
			catch (DllNotFoundException)
			{
				return IntPtr.Zero;
			} 

			var messageMd5Builder = new StringBuilder();

			try
			{
				foreach (var value in valueArr)
				{
					AddValueToLogMessage(message, SanitizeValue(value));
					// The digest input is each raw, unsanitized value followed by ":", then the
					// current Unix time, so identical values logged at different times get
					// different digests.
					messageMd5Builder.Append(value);
					messageMd5Builder.Append(":");
				}
			} catch (DllNotFoundException)
			{
				return IntPtr.Zero;
			}

			messageMd5Builder.Append(Belsavel.Core.TimeUtils.UnixTime);

			var messageMd5 = MD5Utils.EncryptString(messageMd5Builder.ToString());

			try
			{
				SetMessageMd5(message, messageMd5);
			}
			catch (DllNotFoundException)
			{
				return IntPtr.Zero;
			}

			return message;
		}

		/// <summary>
		/// Returns null for a category that was never passed to RegisterTracker.
		/// </summary>
		public T GetTrackDataWithCategory<T>(string category) where T : S8LogTrackData
		{
			if (_trackerInstanceMap.ContainsKey(category))
			{
				var tracker = _trackerInstanceMap[category];
				return tracker.CreateTrackData<T>();
			}

			return null;
		}

		private string SanitizeValue(string value)
		{
			// Null or empty input becomes empty, and each "|" becomes "_", so "a|b" is sent as
			// "a_b".
			return !string.IsNullOrEmpty(value) ? value.Replace("|", "_") : string.Empty;
		}
	}
}
