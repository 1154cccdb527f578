/*
 * Launches a user with a chosen energy, optionally with server promotions, and checks which
 * prompts the map raises. These are the notification pre-permission dialog at zero energy, the
 * hidden replay controls, and promotions whose buttons open store links, logged as
 * Application.OpenURL. OnTheMap sets all server data before Launch.
 */
using Belsavel.Core;
using Belsavel.Game;
using Belsavel.Levels;
using Belsavel.UI;
using Xunit;

namespace Program.Tests
{
	public class PromptsAndPromotionsTests
	{
		[Fact]
		public void EnteringTheMapWithNoEnergyAsksOnceForPermissionToNotify()
		{
			using (Session session = OnTheMap(0))
			{
				string look = Look(session);
				Assert.Contains("Allow notifications to know when your lives are full?", look);
				session.Run("click AllowButton", "frames 30");
				Assert.True(DeviceNotifications.Instance.IsRegisteredForRemoteNotifications);
				Assert.DoesNotContain("PreAuthorizationDialog", Look(session));
				// The relaunch's "look" output must not ask again once permission was given.
				string output = session.Relaunch("", "frames 120", "look");
				Assert.DoesNotContain("Allow notifications", output);
			}
		}

		[Fact]
		public void WithEnergyTheMapAsksNothing()
		{
			using (Session session = OnTheMap(5))
			{
				Assert.DoesNotContain("Allow notifications", Look(session));
			}
		}

		[Fact]
		public void WhereRecordingIsNotAvailableTheReplayButtonsStayHidden()
		{
			using (Session session = OnTheMap(5))
			{
				session.Run("touch 201 568", "frames 60");
				string look = Look(session);
				Assert.Contains("view LevelStartDialog", look);
				Assert.DoesNotContain("ReplayToggle", look);
				session.Run("click PlayButton", "frames 200");
				// No recording indicator shows during play.
				Assert.DoesNotContain("REC", Look(session));
				session.Run("click WinButton", "wait 25");
				look = Look(session);
				Assert.Contains("view LevelWinDialog", look);
				Assert.DoesNotContain("ReplayKitButton", look);
			}
		}

		[Fact]
		public void AfterLoginTheServersPromotionShowsAndLaunchesThePromotedApp()
		{
			using (Session session = OnTheMap(5, true))
			{
				Assert.Contains("view FullScreenAdDialog", Look(session));
				session.Run("click GoToAdButton", "frames 30");
				Assert.Contains("Application.OpenURL https://play.example/store/apps/details?id=com.example.puzzlequest", session.Log);
			}
		}

		[Fact]
		public void TheNetworkMenuInstallsThePromotedApp()
		{
			using (Session session = OnTheMap(5, true))
			{
				// The promotion dialog opens first after login, so it is closed before the logo
				// button is clicked.
				session.Run("click CloseButton", "frames 30", "click S8LogoButton", "frames 60");
				string look = Look(session);
				Assert.Contains("view S8NetworkDialog", look);
				Assert.Contains("Word Trip", look);
				session.Run("click InstallButton", "frames 30");
				Assert.Contains("Application.OpenURL https://play.example/store/apps/details?id=com.example.wordtrip", session.Log);
			}
		}

		private static Session OnTheMap(int energy, bool promotions = false)
		{
			Session session = new Session();
			if (promotions)
			{
				session.Server.AddPromotions();
			}
			session.Server.User.UserInfo.energy = energy;
			session.Server.User.UserInfo.energyLastCheckpoint = (int)TimeUtils.UnixTime;
			// A level 1 entry with default progress puts the user on the map; a new user goes
			// straight into level 1 instead.
			session.Server.User.AppUserInfo.levelProgress.data[1] = new AppLevelProgressMessage();
			session.Launch();
			Assert.True(session.InGame(), session.Log);
			// The permission dialog is itself a presentation, so waiting only for "not presenting"
			// would run out when energy is 0.
			Assert.True(session.RunUntil(() => !ViewPresentationManager.Instance.IsPresenting() || Look(session).Contains("PreAuthorizationDialog")), session.Log);
			session.Run("frames 60");
			return session;
		}

		private static string Look(Session session)
		{
			return Player.Screen.Look().Replace("\r", "");
		}
	}
}
