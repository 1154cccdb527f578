using System;
using Belsavel.Core;
using Belsavel.Game;
using Belsavel.Levels;
using Belsavel.Social;
using Belsavel.UI;
using Soomla.Profile;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	/// <summary>
	/// Facebook, friends and Google Play flows, run from the map or a level start.
	/// </summary>
	public class SocialTests
	{
		[Fact]
		public void ConnectingFromTheMapLinksTheAccountWithTheBonusAndSettingsDisconnects()
		{
			using (Session session = OnTheMap())
			{
				session.Run("click FacebookButton", "frames 60");
				// Linking grants a 20-gem bonus, bringing gems to 30.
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

		[Fact]
		public void ConnectingFromTheUpsellGrantsTheBonusAndPlayGoesOn()
		{
			using (Session session = new Session())
			{
				// Turning this on makes the upsell offer the Facebook boost.
				session.Server.User.Constants.disableUpsellFBIncentivization = false;
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run("frames 200", "click LoseButton", "wait 15", "click FacebookBoostButton", "frames 120");
				Assert.Contains("bonus 20 gems, gems 30", session.Log);
				// The boost gives 5 moves and play goes on.
				Assert.Equal(5, AppGameController.Instance.MovesLeft());
			}
		}

		[Fact]
		public void FriendsLivesAreAcceptedAskedForAndTheirRequestsHelped()
		{
			// Energy 3, so an accepted gift raises it to 4.
			using (Session session = Connected(3))
			{
				session.Run("click InboxButton", "frames 60");
				Assert.Contains("Ann Lee sent you a life!", Look(session));
				session.Run("click AcceptAndSendButton", "frames 60");
				Assert.Contains("energy \"4\"", Look(session));
				session.Run("click AcceptRequestButton", "frames 60");
				Assert.Contains("No messages", Look(session));
				// The waits give the change events time to reach the server log.
				session.Run("click AskForLivesButton", "frames 60", "click /SendButton", "wait 21");
				Assert.Contains("CollectAndResendGiftChangeEventMessage: collected gift-1 of Ann Lee, energy 4", session.Log);
				Assert.Contains("AcceptRequestChangeEventMessage: accepted request-1 of Bob Ray, a life sent back to each", session.Log);
				Assert.Contains("SendRequestChangeEventMessage: asked for lives Ann Lee, Bob Ray (2 today)", session.Log);
				Assert.Equal(new[] { "100002" }, SoomlaProfile.SentRequests[SoomlaProfile.SentRequests.Count - 1].Reached);
			}
		}

		[Fact]
		public void ThePersonalisedConnectDialogAsksTheInviterAndTheInboxInvitesFriends()
		{
			using (Session session = OnTheMap())
			{
				// A new process, as Facebook's SDK initializes once a process: at its start the deferred app link names the inviter.
				session.Server.User.Constants.facebookDialogConstants.appStartPopupInterval = 3600;
				string output = session.Relaunch("", "frames 120", "look", "click ConnectButton", "frames 60", "click PositiveButton", "frames 30", "look",
					"click SendGiftButton", "frames 30", "click InboxButton", "frames 60", "click InviteButton", "wait 21");
				Assert.Contains("Ann invited you! Connect to play together.", output);
				Assert.Contains("Send Ann a life to say thanks!", output);
				Assert.Contains("SendRequestChangeEventMessage: asked for lives Ann Lee (1 today)", session.Log);
				Assert.Contains("[facebook] app invite https://fb.me/program-local?name=Player&fbuid=100001", output);
			}
		}

		[Fact]
		public void TheLevelStartShowsTheLevelsLeaderboardOfThePlayerAndFriendsSorted()
		{
			using (Session session = Connected(5))
			{
				// Touches level 1's node, whose start dialog holds the leaderboard.
				session.Run("touch 201 272", "frames 60");
				Assert.Contains("Header: Level 1\n", Look(session));
				Assert.Contains("Place: 1\n  Name: Ann\n  Score: 4200\n  Place: 2\n  Name: Me\n  Score: 3000\n  Place: 3\n  Name: Bob\n  Score: 2500\n", Look(session));
			}
		}

		[Fact]
		public void TheLeaderboardsPicturesThatFailToDownloadRaiseNoError()
		{
			using (Session session = Connected(5))
			{
				session.Run("touch 201 272", "frames 60");
				Assert.Contains("Name: Ann\n", Look(session));
				Assert.DoesNotContain("Exception", session.Log);
			}
		}

		[Fact]
		public void TheFirstLoginBonusIsGrantedOnce()
		{
			using (Session session = Connected(5))
			{
				session.Run("click SettingsButton", "frames 30", "click FacebookDisconnectButton", "frames 60", "click FacebookConnectButton", "frames 60");
				// The second link grants no bonus, so no dialog appears.
				Assert.Contains("linked fbuid 100001, 2 friends playing, no bonus, gems 30", session.Log);
				Assert.DoesNotContain("view MessageDialog:", Look(session));
			}
		}

		[Fact]
		public void AGiftIsRefusedAtFullEnergy()
		{
			using (Session session = Connected(5))
			{
				// At full energy (5) the gift stays in the inbox and nothing is sent.
				session.Run("click InboxButton", "frames 60", "click AcceptAndSendButton", "frames 30");
				string look = Look(session);
				Assert.Contains("Your lives are full. Accept it when you need it.", look);
				Assert.Contains("Ann Lee sent you a life!", look);
				session.Run("wait 21");
				// No gift collection reaches the server.
				Assert.DoesNotContain("CollectAndResendGift", session.Log);
			}
		}

		[Fact]
		public void AskingForLivesStopsAtTheDailyQuota()
		{
			// A daily limit of 1 lets only one friend be asked.
			using (Session session = Connected(5, server => ((FacebookUserInfoMessage)server.User.FacebookModels["FacebookUserInfo"]).askForHelpSend.limits.maxLimit = 1))
			{
				session.Run("click InboxButton", "frames 60", "click AskForLivesButton", "frames 60", "click /SendButton", "wait 21");
				Assert.Contains("SendRequestChangeEventMessage: asked for lives Ann Lee (1 today)", session.Log);
				Assert.Equal(new[] { "100002" }, SoomlaProfile.SentRequests[SoomlaProfile.SentRequests.Count - 1].To);
			}
		}

		[Fact]
		public void DecliningTheConnectDialogIsCounted()
		{
			using (Session session = OnTheMap())
			{
				session.Server.User.Constants.facebookDialogConstants.appStartPopupInterval = 3600;
				// The relaunch shows the connect dialog. Closing it counts one decline at the
				// server.
				session.Relaunch("", "frames 120", "click CloseButton", "wait 21");
				Assert.Contains("DeclinedFBConnectChangeEventMessage: declined 1 times", session.Log);
				Assert.Equal(1, session.Server.User.AppUserInfo.numberOfTimesDeclinedFBConnect);
			}
		}

		[Fact]
		public void SignedInToGooglePlayAWinReportsTheScoreAndAchievements()
		{
			using (Session session = OnTheMap())
			{
				session.Run("click SettingsButton", "frames 30", "click GooglePlayButton", "frames 30", "back", "frames 30", "touch 439 568", "frames 60", "click PlayButton", "frames 200", "click WinButton", "wait 25");
				Assert.Contains("[google play] signed in as the local player", session.Log);
				Assert.Contains("[google play] score ", session.Log);
				Assert.Contains("[google play] achievement achievement_level_1 unlocked", session.Log);
				Assert.Contains("[google play] achievement achievement_stars_3 unlocked", session.Log);
			}
		}

		/// <summary>
		/// Links Facebook from the map and dismisses the bonus dialog.
		/// </summary>
		private static Session Connected(int energy, Action<GameServer.GameServer> setUp = null)
		{
			Session session = OnTheMap(energy, setUp);
			session.Run("click FacebookButton", "frames 60", "click PositiveButton", "frames 30");
			return session;
		}

		/// <summary>
		/// Level 1 won with 3 stars, level 2 unlocked, and energy counted from now, then the world
		/// map presented.
		/// </summary>
		private static Session OnTheMap(int energy = 5, Action<GameServer.GameServer> setUp = null)
		{
			Session session = new Session();
			setUp?.Invoke(session.Server);
			session.Server.User.UserInfo.energy = energy;
			session.Server.User.UserInfo.energyLastCheckpoint = (int)TimeUtils.UnixTime;
			AppLevelProgressMessage progress = new AppLevelProgressMessage();
			progress.levelProgress = new LevelProgressMessage { highScore = 3000, stars = 3 };
			session.Server.User.AppUserInfo.levelProgress.data[1] = progress;
			session.Server.User.AppUserInfo.levelProgress.data[2] = new AppLevelProgressMessage();
			session.Launch();
			Assert.True(session.InGame(), session.Log);
			Assert.True(session.RunUntil(() => !ViewPresentationManager.Instance.IsPresenting() && UnityEngine.Object.FindObjectOfType<WorldMapNode>() != null), session.Log);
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
