/*
 * Checks the game's start: login and models, a repeat login after the timed-out delay, booting
 * from the offline cache, the error scene for a down server or maintenance, and how queued change
 * events are sent or kept. Each test owns a Session, and several relaunch a player process on the
 * same data folder to check files across starts.
 */
using System.IO;
using System.Linq;
using Belsavel.Core;
using Belsavel.Core.AppConstants;
using Belsavel.Core.ChangeEvents;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class StartupTests
	{
		[Fact]
		public void StartLogsInTakesTheModelsAndLoadsTheGameScene()
		{
			using (Session session = new Session())
			{
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				Assert.Contains("[server] login", session.Log);
				Assert.Contains("player: UserInfo level 1, cash 500, gems 10", session.Log);
				Assert.Contains("player: SharedInit.OnSharedInitFinished", session.Log);
				Assert.Contains("Advancing from SharedInit to GameScene", session.Log);
				Assert.Equal(session.Server.User.UserInfo.cash, UserInfo.Instance.Cash);
			}
		}

		[Fact]
		public void LogsInAgainAfterTheTimedOutLoginDelay()
		{
			using (Session session = new Session())
			{
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				// Ten seconds short of the delay there is still one login; 80 more seconds pass
				// the delay and bring a second.
				session.Run("wait " + (SharedConstants.Instance.TimedOutLoginDelay - 10));
				Assert.Single(Logins(session));
				session.Run("wait 80");
				Assert.Equal(2, Logins(session).Count());
			}
		}

		[Fact]
		public void BootsFromTheOfflineCacheWhenTheServerIsDown()
		{
			using (Session session = new Session())
			{
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Server.Stop();
				// The cache files must be on disk before the offline relaunch reads them.
				Assert.True(File.Exists(Path.Combine(session.DataPath, "gameContext.pb")));
				Assert.NotEmpty(Directory.GetFiles(session.DataPath, "sdv*.pb"));
				string relaunch = session.Relaunch("--async-login", "frames 120", "look");
				Assert.Contains("player: login failed", relaunch);
				Assert.Contains("Advancing from SharedInit to GameScene", relaunch);
				Assert.Contains("scene: GameScene", relaunch);
			}
		}

		[Fact]
		public void ConnectionErrorShowsCodeAndMessageAndRetryLogsIn()
		{
			using (Session session = new Session(serverUp: false))
			{
				session.Launch();
				Assert.True(session.RunUntil(() => Host.CurrentScene == "ConnectionErrorScene"));
				session.Run("frames 2");
				string screen = Player.Screen.Look();
				// A server that cannot be reached shows code -1 with a retry button.
				Assert.Contains("-1: ", screen);
				Assert.Contains("[RetryButton]", screen);
				session.Server.Start();
				session.Run("click RetryButton");
				Assert.True(session.InGame(), session.Log);
				Assert.Contains("player: login answered", session.Log);
			}
		}

		[Fact]
		public void MaintenanceShowsTheServersMessageOnTheErrorScene()
		{
			using (Session session = new Session())
			{
				session.Server.Maintenance = true;
				session.Launch();
				Assert.True(session.RunUntil(() => Host.CurrentScene == "ConnectionErrorScene"), session.Log);
				session.Run("frames 2");
				// Maintenance shows code 503 with the server's own message.
				Assert.Contains("503: " + session.Server.MaintenanceMessage, Player.Screen.Look());
			}
		}

		[Fact]
		public void QueuedChangeEventIsSentWithinTwentySecondsAndKeptWhenUnsent()
		{
			using (Session session = new Session(serverUp: false))
			{
				session.Launch();
				Assert.True(session.RunUntil(() => Host.CurrentScene == "ConnectionErrorScene"));
				session.Server.Start();
				session.Run("frames 2", "click RetryButton");
				Assert.True(session.InGame(), session.Log);
				// The connection-error event is not sent before 19 seconds but is sent by 21.
				session.Run("wait 19");
				Assert.Empty(session.Server.User.ConnectionErrors);
				session.Run("wait 2");
				Assert.Equal(new[] { "connectionError:-1" }, session.Server.User.ConnectionErrors);
				session.Server.Stop();
				// With the server stopped the event cannot be sent, so it stays in
				// changeEvents.pb.
				session.Relaunch("", "frames 30", "click RetryButton", "frames 30");
				Assert.True(File.Exists(Path.Combine(session.DataPath, "changeEvents.pb")));
				session.Server.Start();
				// With the server back, the next start sends the kept event, making two in all.
				session.Relaunch("", "frames 30", "wait 21");
				Assert.Equal(2, session.Server.User.ConnectionErrors.Count);
			}
		}

		private static System.Collections.Generic.IEnumerable<string> Logins(Session session)
		{
			// Every server login line in the log, one per login so far.
			return session.Log.Split('\n').Where(line => line.StartsWith("[server] login"));
		}
	}
}
