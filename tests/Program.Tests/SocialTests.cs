using Belsavel.Game;
using Belsavel.Levels;
using Belsavel.UI;
using Soomla.Profile;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class SocialTests
	{
		[Fact]
		public void ConnectingFromTheMapLinksTheAccountWithTheBonusAndSettingsDisconnects()
		{
			using (Session session = OnTheMap())
			{
				session.Run("click FacebookButton", "frames 60");
				Assert.Contains("linked fbuid 100001, 2 friends playing, bonus 20 gems, gems 30", session.Log);
				string look = Look(session);
				Assert.Contains("[InboxButton]", look);
				Assert.Contains("gems \"30\"", look);
				Assert.Contains("view MessageDialog:", look);
				session.Run("click PositiveButton", "frames 30", "click SettingsButton", "frames 30", "click FacebookDisconnectButton", "frames 60");
				Assert.Contains("unlinked fbuid 100001", session.Log);
				Assert.False(SoomlaProfile.IsLoggedIn(Provider.FACEBOOK));
				Assert.Contains("[FacebookConnectButton]", Look(session));
			}
		}

		private static Session OnTheMap()
		{
			Session session = new Session();
			AppLevelProgressMessage progress = new AppLevelProgressMessage();
			progress.levelProgress = new LevelProgressMessage { highScore = 3000, stars = 3 };
			session.Server.User.AppUserInfo.levelProgress.data[1] = progress;
			session.Server.User.AppUserInfo.levelProgress.data[2] = new AppLevelProgressMessage();
			session.Launch();
			Assert.True(session.InGame(), session.Log);
			Assert.True(session.RunUntil(() => !ViewPresentationManager.Instance.IsPresenting() && Object.FindObjectOfType<WorldMapNode>() != null), session.Log);
			WorldMapViewController.Present(new WorldMapViewController());
			session.Run("frames 60");
			return session;
		}

		private static string Look(Session session)
		{
			return Player.Screen.Look().Replace("\r", "");
		}
	}
}
