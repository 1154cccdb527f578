using Belsavel.Core;
using Belsavel.Game;
using Belsavel.Levels;
using Belsavel.UI;
using Xunit;

namespace Program.Tests
{
	public class Social2Tests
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
				Assert.DoesNotContain("REC", Look(session));
				session.Run("click WinButton", "wait 25");
				look = Look(session);
				Assert.Contains("view LevelWinDialog", look);
				Assert.DoesNotContain("ReplayKitButton", look);
			}
		}

		private static Session OnTheMap(int energy)
		{
			Session session = new Session();
			session.Server.User.UserInfo.energy = energy;
			session.Server.User.UserInfo.energyLastCheckpoint = (int)TimeUtils.UnixTime;
			session.Server.User.AppUserInfo.levelProgress.data[1] = new AppLevelProgressMessage();
			session.Launch();
			Assert.True(session.InGame(), session.Log);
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
