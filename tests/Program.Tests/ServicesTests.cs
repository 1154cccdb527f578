/*
 * Drives the running game through its asset, download, package, prefab, notification, performance,
 * logging, environment, debug-button and clock services, each test on its own Session against the
 * in-process server. Most tests start from the InGame helper, which launches, waits for the game
 * scene and the server manifest, and lets the cache writers settle before any checks. Load and
 * RunUntil step game frames until a condition holds, and a failed wait reports the session log.
 * Relaunch runs a second player process on the same data folder, so cached files can be checked
 * across starts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Belsavel.Core;
using Belsavel.Core.Initialization;
using Belsavel.Game;
using Belsavel.Levels;
using Belsavel.PerformanceTracking;
using Belsavel.S8Log;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class ServicesTests
	{
		/// <summary>
		/// The optional callback runs before Launch, so changes to the server's user data are in
		/// place when the game logs in; the caller owns and disposes the returned session.
		/// </summary>
		private static Session InGame(System.Action<Session> before = null)
		{
			Session session = new Session();
			before?.Invoke(session);
			session.Launch();
			Assert.True(session.InGame(), session.Log);
			Assert.True(session.RunUntil(() => AssetManager.Instance.HasLoadedServerManifest), session.Log);
			AwaitCacheWriters();
			return session;
		}

		// The game writes its offline cache on threads of its own after a server answer; they finish before the session removes its data folder.
		private static void AwaitCacheWriters()
		{
			System.Threading.Thread.Sleep(200);
		}

		/// <summary>
		/// Starts the load and steps frames until the request reports finished, within RunUntil's
		/// default of 600 frames; the request is returned whether it succeeded or failed.
		/// </summary>
		private static AssetLoadRequest Load(Session session, string assetKey)
		{
			AssetLoadRequest request = AssetManager.Instance.LoadAsset(assetKey);
			Assert.True(session.RunUntil(() => request.IsFinished), session.Log);
			return request;
		}

		[Fact]
		public void AnAssetInABundleIsDownloadedWithItsDependencyOnDemand()
		{
			using (Session session = InGame())
			{
				AssetLoadRequest request = Load(session, "WorldMapRegion04.prefab");
				Assert.Null(request.Error);
				Assert.Equal("WorldMapRegion04", request.Asset<GameObject>().name);
				// The server must have seen exactly these four paths in this order, with the
				// dependency region03 fetched before region04 itself.
				Assert.Equal(new[] { "1.2/android", "1.2/assetBundleManifest", "1.2/bundles/worldmapregion03", "1.2/bundles/worldmapregion04" }, session.Server.Content.Requests);
			}
		}

		[Fact]
		public void BundlesFromTheCacheShowTheRegionsAtTheNextStartWithoutAskingAgain()
		{
			using (Session session = new Session())
			{
				// Seeds level progress on the server before launch, because the game reads it at
				// login.
				session.Server.User.AppUserInfo.levelProgress.data[1] = new AppLevelProgressMessage { levelProgress = new LevelProgressMessage { highScore = 3000, stars = 3 } };
				session.Launch();
				// Waits 300 frames, drags up twice, touches and waits 200 frames; the same script
				// is reused as the relaunch script.
				string[] toPage2 = { "frames 300", "drag 320 1100 320 100", "drag 320 1100 320 100", "touch 320 802", "frames 200" };
				session.Run(toPage2);
				Assert.Contains("WorldMapRegion04(Clone)", Player.Screen.Look());
				// Relaunch quits this run and starts a new process on the same data folder; the
				// appended "look" puts the screen into the returned output.
				string restart = session.Relaunch("", toPage2.Concat(new[] { "look" }).ToArray());
				Assert.Contains("WorldMapRegion04(Clone)", restart);
				Assert.Contains("WorldMapRegion03(Clone)", restart);
				// Across both starts the server saw the bundle and its manifest once each, so the
				// second start took them from the cache.
				Assert.Single(session.Server.Content.Requests, r => r == "1.2/bundles/worldmapregion04");
				Assert.Single(session.Server.Content.Requests, r => r == "1.2/assetBundleManifest");
				session.Server.Stop();
				// With the server stopped and login asynchronous, the regions can only come from
				// the cached bundles.
				string offline = session.Relaunch("--async-login", toPage2.Concat(new[] { "look" }).ToArray());
				Assert.Contains("WorldMapRegion04(Clone)", offline);
				Assert.Contains("WorldMapRegion03(Clone)", offline);
			}
		}

		[Fact]
		public void AnAssetThatIsNowhereGivesTheManifestError()
		{
			using (Session session = InGame())
			{
				// The message names the manifest error, then the asset key after a newline.
				Assert.Equal("The asset was not found in the location manifest.\nAsset: NoSuchAsset.prefab", Load(session, "NoSuchAsset.prefab").Error);
			}
		}

		[Fact]
		public void DownloadsRunTwoAtATimeAndOnceAnAddress()
		{
			using (Session session = InGame())
			{
				// Waits for package downloads to end, so the request count taken next is a stable
				// baseline.
				Assert.True(session.RunUntil(() => !PackageManager.Instance.IsDownloading()));
				DownloadManager downloads = DownloadManager.Instance;
				int asked = session.Server.Content.Requests.Count;
				DownloadRequest<AssetBundle>[] requests =
				{
					downloads.DownloadAssetBundle("1.2/bundles/worldmapregion04", 7),
					downloads.DownloadAssetBundle("1.2/bundles/worldmapregion04", 7),
					downloads.DownloadAssetBundle("1.2/assetBundleManifest", 7),
					downloads.DownloadAssetBundle("1.2/bundles/worldmapregion03", 7)
				};
				// Gives the download threads time to reach the server; only two of the four
				// requests may have arrived by then.
				System.Threading.Thread.Sleep(300);
				Assert.Equal(asked + 2, session.Server.Content.Requests.Count);
				HashSet<int> finished = new HashSet<int>();
				AssetBundle bundle = null;
				Assert.True(session.RunUntil(() =>
				{
					// The finished flags are sampled once per frame, and the set keeps every index
					// seen finished, so a count of 4 means all four completed.
					finished.UnionWith(Enumerable.Range(0, 4).Where(i => requests[i].IsFinished));
					// Keeps request 0's bundle from the first frame it is non-null; the ?? stops
					// later frames from replacing it.
					bundle = bundle ?? requests[0].DownloadAsset;
					return finished.Count == 4;
				}));
				// Four requests but three distinct addresses: the duplicate worldmapregion04
				// request reached the server only once.
				Assert.Equal(asked + 3, session.Server.Content.Requests.Count);
				Assert.Single(session.Server.Content.Requests.Skip(asked).Where(r => r == "1.2/bundles/worldmapregion04"));
				Assert.True(bundle.Contains("WorldMapRegion04"));
			}
		}

		[Fact]
		public void IdleBundleLoadersAreUnloaded()
		{
			using (Session session = InGame())
			{
				Load(session, "WorldMapRegion04.prefab");
				// Straight after loading, the asset is in memory and a local load succeeds.
				Assert.Null(AssetManager.Instance.LoadLocalAssetAsync("WorldMapRegion04.prefab").Error);
				// After 25 seconds idle the loader is unloaded: the asset is gone from memory but
				// stays downloaded on disk.
				session.Run("wait 25");
				Assert.StartsWith("The asset was not loaded in memory", AssetManager.Instance.LoadLocalAssetAsync("WorldMapRegion04.prefab").Error);
				Assert.True(AssetManager.Instance.IsAssetDownloaded("WorldMapRegion04.prefab"));
			}
		}

		[Fact]
		public void PackagesTheLevelAllowsDownloadAtStartAndOthersWhenAsked()
		{
			// Sets package 1's minLevel to 5 before login; the test then expects region_03 fetched
			// at start and region_04 left until it is asked for.
			using (Session session = InGame(s => ((ContentPackagesMessage)s.Server.User.SystemModels["ContentPackages"]).packages[1].minLevel = 5))
			{
				Assert.True(session.RunUntil(() => PackageManager.Instance.IsDownloaded("region_03") && !PackageManager.Instance.IsDownloading()), session.Log);
				Assert.False(PackageManager.Instance.IsDownloaded("region_04"));
				PackageManager.Instance.AddPackageNameAndStartDownloading("region_04");
				Assert.True(session.RunUntil(() => !PackageManager.Instance.IsDownloading()), session.Log);
				Assert.True(PackageManager.Instance.IsDownloaded("region_04"));
				// After the requested package finishes, overall progress reads 1.
				Assert.Equal(1f, PackageManager.Instance.Progress());
			}
		}

		[Fact]
		public void PrefabsAreInstantiatedPooledAndPreloadedWithProgress()
		{
			using (Session session = InGame())
			{
				GameObject holder = new GameObject("Holder");
				GameObject loaded = null;
				// Instantiation is asynchronous, and the callback hands over the new object once
				// it exists.
				PrefabLoader.InstantiateOnObject(holder, "WorldMapRegion04", o => loaded = o);
				Assert.True(session.RunUntil(() => loaded != null), session.Log);
				Assert.Equal(holder.transform, loaded.transform.parent);

				FeaturePreloader preloader = Object.FindObjectOfType<FeaturePreloader>();
				Assert.True(session.RunUntil(() => preloader.IsFinishedLoading), session.Log);
				// The prefix "player: preload progress " is 25 characters, so Substring(25) keeps
				// just the number.
				string[] progress = session.Log.Split('\n').Where(l => l.StartsWith("player: preload progress ")).Select(l => l.Substring(25).Trim()).ToArray();
				// Eight equal steps of 0.125, logged in order and ending at 1.
				Assert.Equal(new[] { "0.125", "0.25", "0.375", "0.5", "0.625", "0.75", "0.875", "1" }, progress);

				GameObject pooled = ObjectPool.Instance.InstantiateOnObject(holder, "tile_color4");
				Assert.NotNull(pooled);
				Assert.True(pooled.activeSelf);
			}
		}

		[Fact]
		public void PauseSchedulesLocalNotificationsResumeClearsThemAndOffSchedulesNone()
		{
			using (Session session = new Session())
			{
				// Energy is set before launch so that pausing schedules an "Energy full" notice.
				session.Server.User.UserInfo.energy = 3;
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				Assert.Contains("[server] setDeviceToken", session.Log);

				Host.Pause(true);
				DeviceNotifications.ScheduledNotification[] scheduled = DeviceNotifications.Instance.ScheduledNotifications.ToArray();
				Assert.Equal(new[] { "Energy full", "We miss you" }, scheduled.Select(n => n.header));
				// The first notice fires between 1801 and 3600 seconds from now.
				Assert.InRange(scheduled[0].fireTime - TimeUtils.Now, 1800 + 1, 2 * 1800);
				// Resuming clears every scheduled notice.
				Host.Pause(false);
				Assert.Empty(DeviceNotifications.Instance.ScheduledNotifications);

				// With all local notifications off, pausing schedules nothing.
				UserInfo.Instance.AllLocalNotificationEnabled = false;
				Host.Pause(true);
				Assert.Empty(DeviceNotifications.Instance.ScheduledNotifications);
				// The pause starts cache writes, which must end before the session removes its
				// folder.
				AwaitCacheWriters();
			}
		}

		/// <summary>
		/// Listener that records each tier change as "from -&gt; to"; it asks only for the HIGH
		/// tier at priority 0.
		/// </summary>
		private class TierListener : IPerformanceListener
		{
			public readonly List<string> Changes = new List<string>();
			public int TrackingPriority() { return 0; }
			public PerformanceTier[] GetTiers() { return new[] { PerformanceTier.HIGH }; }
			public void UpdateOnTierChange(PerformanceTier fromTier, PerformanceTier toTier) { Changes.Add(fromTier + " -> " + toTier); }
		}

		[Fact]
		public void FrameRatesAndStartUpTimeGoWithTheChangeEventsAndATierChangeReachesListeners()
		{
			using (Session session = InGame())
			{
				TierListener listener = new TierListener();
				PerformanceHandlerFactory.GetInstance().AddListener(listener);
				// After 40 seconds exactly one change, ULTRA to HIGH, has reached the listener.
				session.Run("wait 40");
				Assert.Equal(new[] { "ULTRA -> HIGH" }, listener.Changes);

				// Notifications are turned off before pausing; the pause sends the performance
				// report read below.
				UserInfo.Instance.AllLocalNotificationEnabled = false;
				Host.Pause(true);
				AwaitCacheWriters();
				string report = session.Server.User.PerformanceReports.Last();
				// The last report starts with the frame rate, and some report carries the start-up
				// time.
				Assert.StartsWith("fps 30", report);
				Assert.Contains(session.Server.User.PerformanceReports, r => r.Contains(", STARTUP "));
			}
		}

		[Fact]
		public void TheIapTrackerWritesItsRowsThroughTheS8LogLibrary()
		{
			using (Session session = InGame())
			{
				// The logger is reached by reflection: its type is looked up by name in the
				// assembly holding Category, and the instance is the one found in the scene.
				System.Type loggerType = typeof(Category).Assembly.GetType("Belsavel.S8Log.S8Logger");
				object logger = Object.FindObjectOfType(loggerType);
				loggerType.GetMethod("RegisterTracker").Invoke(logger, new object[] { new S8LogIAPTracker(), "com.belsavel.prod.iapv2" });
				// The generic GetTrackDataWithCategory is closed over S8LogIAPTrackData before it
				// is invoked.
				S8LogIAPTrackData data = (S8LogIAPTrackData)loggerType.GetMethod("GetTrackDataWithCategory").MakeGenericMethod(typeof(S8LogIAPTrackData)).Invoke(logger, new object[] { "com.belsavel.prod.iapv2" });
				data.Channel = "Shop";
				data.ViewName = "GemShop";
				data.Action = "Purchase";
				data.IsFunnelStart = true;
				data.Send();

				// Row 0 is the schema header and row 1 the tracked data; the empty field between
				// Shop and GemShop is the unset ChannelContext.
				string[] rows = File.ReadAllLines(Path.Combine(session.DataPath, "s8log.txt"));
				Assert.StartsWith("com.belsavel.sys.schema|", rows[0]);
				Assert.Contains("|Channel|ChannelContext|ViewName|Action|", rows[0]);
				Assert.StartsWith("com.belsavel.prod.iapv2|", rows[1]);
				Assert.Contains("|Shop||GemShop|Purchase|", rows[1]);
			}
		}

		[Fact]
		public void TheChosenEnvironmentIsSavedCachesClearedAndUsedAtTheNextStart()
		{
			using (Session session = InGame())
			{
				session.Run("click ChangeEnvironmentButton", "frames 2");
				string screen = Player.Screen.Look();
				Assert.Contains("view EnvironmentSelector:", screen);
				// Carriage returns are removed so the expected button line matches on any
				// platform.
				Assert.Contains("  CurrentEnvironment: LOCAL\n  [LocalButton] [DevQaButton] [WorkingQaButton] [StagingQaButton] [ExternalQaButton] [ProdButton] [BackButton]", screen.Replace("\r", ""));
				session.Run("click DevQaButton");
				Assert.True(Host.QuitRequested);
				// Choosing DevQa asks the host to quit and deletes the cached game context.
				Assert.False(File.Exists(Path.Combine(session.DataPath, "gameContext.pb")));

				// The new process starts on the DEV_QA environment and its login fails.
				string relaunch = session.Relaunch("", "frames 200");
				Assert.Contains("player: login failed", relaunch);
				Assert.Equal(AppConfig.BuildEnvironment.DEV_QA, AppConfig.Instance.Environment);
				// Clears AppConfig's static instance, so DEV_QA does not stay the environment in
				// later tests.
				typeof(AppConfig).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			}
		}

		[Fact]
		public void UnlockingAllLevelsAsksTheServerAndStartsAgain()
		{
			using (Session session = InGame())
			{
				session.Run("click UnlockLevelsButton");
				// Unlocking returns to the boot scene before the game is reached again.
				Assert.True(session.RunUntil(() => Host.CurrentScene == Scenes.BootScene));
				Assert.True(session.InGame(), session.Log);
				Assert.Contains("[server] unlockAllLevels", session.Log);
				// Counts "[server] login " occurrences: the first start plus the restart make 2.
				Assert.Equal(2, session.Log.Split("[server] login ").Length - 1);
				AwaitCacheWriters();
			}
		}

		[Fact]
		public void TheForcedSyncErrorIsRefusedByTheServer()
		{
			using (Session session = InGame())
			{
				session.Run("click SyncErrorButton", "frames 10");
				// The server refuses the forced sync, and the log holds both the refusal and the
				// dialog line.
				Assert.Contains("-> sync error: a skipped quest task of no quest", session.Log);
				Assert.Contains("TODO: Sync Error Dialog", session.Log);
			}
		}

		[Fact]
		public void TheFakedConnectionErrorShowsTheErrorScene()
		{
			using (Session session = InGame())
			{
				session.Run("frames 150", "click ConnectionErrorButton", "frames 2");
				Assert.Equal("ConnectionErrorScene", Host.CurrentScene);
				Assert.Contains("Testing Connection Error", Player.Screen.Look());
				session.Run("click RetryButton");
				Assert.True(session.InGame(), session.Log);
				// After retrying, a swap move and a short wait must log no exception.
				session.Run("frames 150", "swap 4 2 5 2", "wait 3");
				Assert.DoesNotContain("Exception", session.Log);
			}
		}

		[Fact]
		public void GameTimeFollowsTheServersClockAndTimersCountDownAndFormat()
		{
			using (Session session = InGame())
			{
				// The clock skew against the server stays within two seconds.
				Assert.InRange(TimeUtils.timeSkew, -2, 2);
				// Now equals local Unix time plus the skew, with up to one second lost to
				// rounding.
				Assert.InRange(TimeUtils.Now - TimeUtils.timeSkew - TimeUtils.UnixTime, -1, 0);
				bool expired = false;
				// A 3-second timer has not fired at 2.5 seconds and has fired by 3.5.
				new GameObject("Timer").AddComponent<Belsavel.Core.Timer>().SetupTimerWithDelay(3, () => expired = true);
				session.Run("wait 2.5");
				Assert.False(expired);
				session.Run("wait 1");
				Assert.True(expired);
				// 3725 seconds is 1 hour, 2 minutes and 5 seconds, giving "01:02:05".
				Assert.Equal("01:02:05", TimeUtils.FormatInHMS(3725));
			}
		}
	}
}
