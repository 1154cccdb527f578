/*
 * Drives the game end to end through a Session. Each test seeds the server user's level progress,
 * launches, waits for the world map, then sends touch, drag, click and wait commands. It asserts
 * on the text that Look renders of the screen. WithProgress and Progress must run before Launch,
 * because the map reads that seeded server data when it opens. OnTheMap launches and waits until
 * nothing is presenting and a map node exists. PlayAndWin taps a node, plays the level, wins it
 * with the debug Win button and clicks Next, which brings the map back one level further on.
 */
using System.Linq;
using Belsavel.Energy;
using Belsavel.Game;
using Belsavel.Levels;
using Belsavel.Puzzle;
using Belsavel.UI;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class MapTests
	{
		[Fact]
		public void UserWithProgressLandsOnTheMapAtTheLastUnlockedLevel()
		{
			// Levels 1 and 2 are won and level 3 is reached, so the map opens on the page that
			// holds level 3.
			using (Session session = WithProgress())
			{
				string look = OnTheMap(session);
				Assert.Contains("map page 1:", look);
				Assert.Contains("level 3: 0 stars at 201 568\n", look);
				Assert.Contains("level 2: 1 stars at 439 272\n", look);
				// Level 1's node has a negative coordinate, outside the view; Look still lists it
				// and marks it off screen.
				Assert.Contains("level 1: 3 stars at 201 -25 (off screen)", look);
				Assert.Contains("level 4: locked at 201 864\n", look);
				Assert.DoesNotContain("LoseButton", look);
			}
		}

		[Fact]
		public void TheHudShowsTheServersEnergyGemsAndTimerAtTheStartAndBackFromALevel()
		{
			using (Session session = WithProgress())
			{
				// This is set on the server before OnTheMap launches, so a HUD energy of 3 can
				// only come from the server's data.
				session.Server.User.UserInfo.energy = 3;
				OnTheMap(session);
				Assert.True(session.RunUntil(() => Look(session).Contains("map HUD")), Look(session));
				// The regex accepts any non-empty timer text while energy is 3.
				Assert.Matches("map HUD: energy \"3\", timer \"[^\"]+\", gems \"10\"", Look(session));
				PlayAndWin(session, "201 568");
				Assert.True(session.RunUntil(() => Look(session).Contains("level 4: 0 stars at 201 568\n") && Look(session).Contains("Header: Level 4")), Look(session));
				string look = Look(session);
				Assert.Matches("map HUD: energy \"3\", timer \"[^\"]+\", gems \"10\"", look);
				// Energy 3 plus 2 gives 5, and the HUD then shows the timer as "-" instead of a
				// countdown.
				EnergyManager.Instance.AddToEnergy(2, false);
				session.Run("wait 1");
				Assert.True(Look(session).Contains("map HUD: energy \"5\", timer -, gems \"10\""), Look(session));
			}
		}

		[Fact]
		public void TappingThePageTailLoadsTheNextPage()
		{
			using (Session session = WithProgress())
			{
				OnTheMap(session);
				// Two upward drags scroll to the end of the page, where the tail leading to page 2
				// shows at 320 209.
				session.Run("drag 320 1100 320 100", "drag 320 1100 320 100");
				Assert.Contains("WorldMapPageEndTail(Clone) to page 2 at 320 209\n", Look(session));
				session.Run("touch 320 209", "frames 200");
				string look = Look(session);
				Assert.Contains("map page 2:", look);
				Assert.Contains("level 7: locked at 201 568\n", look);
			}
		}

		[Fact]
		public void TappingALockedNodeOpensNothingAndAnUnlockedOneTheLevelStart()
		{
			using (Session session = WithProgress())
			{
				OnTheMap(session);
				session.Run("touch 201 864", "frames 30");
				Assert.DoesNotContain("LevelStartViewController", ViewPresentationManager.Instance.ToString());
				session.Run("touch 201 568", "frames 30");
				Assert.Contains("LevelStartViewController", ViewPresentationManager.Instance.ToString());
			}
		}

		[Fact]
		public void BackFromTheLevelOfAVignetteTheVignetteUnlocksAndTalks()
		{
			using (Session session = WithProgress())
			{
				// This overwrites level 3 as won with 2 stars and adds level 4 as reached but
				// unplayed, so level 4's vignette starts locked.
				Progress(session, 3, 2000, 2);
				Progress(session, 4, 0, 0);
				Assert.Contains("vignette of level 4: locked\n", OnTheMap(session));
				PlayAndWin(session, "201 568");
				// The vignette first shows unlocked with its line of speech, then with the speech
				// gone; the two waits check that order.
				Assert.True(session.RunUntil(() => Look(session).Contains("vignette of level 4: unlocked saying \"The bridge is open!\"")), Look(session));
				Assert.True(session.RunUntil(() => Look(session).Contains("vignette of level 4: unlocked\n")), Look(session));
			}
		}

		// Taps a level's node, plays it and wins (the debug panel's win), then goes on to the next level on the map.
		private static void PlayAndWin(Session session, string node)
		{
			session.Run("touch " + node, "frames 60", "click PlayButton", "wait 5", "click WinButton");
			Assert.True(session.RunUntil(() => Player.Screen.FindButton("NextButton") != null, 3600), Look(session));
			session.Run("click NextButton");
		}

		// Levels 1 (3 stars) and 2 (1 star) won, level 3 reached.
		private static Session WithProgress()
		{
			Session session = new Session();
			Progress(session, 1, 3000, 3);
			Progress(session, 2, 1500, 1);
			Progress(session, 3, 0, 0);
			return session;
		}

		private static void Progress(Session session, int levelId, int score, int stars)
		{
			// Writes into the server user's progress dictionary keyed by level id. A later call
			// for the same id replaces the entry. Score 0 with 0 stars marks a level reached but
			// not won.
			AppLevelProgressMessage progress = new AppLevelProgressMessage();
			progress.levelProgress = new LevelProgressMessage { highScore = score, stars = stars };
			session.Server.User.AppUserInfo.levelProgress.data[levelId] = progress;
		}

		private static string OnTheMap(Session session)
		{
			session.Launch();
			Assert.True(session.InGame(), session.Log);
			// Both conditions are needed: a dialog still presenting at launch would cover the map,
			// and the map has no nodes until it has loaded.
			Assert.True(session.RunUntil(() => !ViewPresentationManager.Instance.IsPresenting() && Object.FindObjectOfType<WorldMapNode>() != null), session.Log);
			session.Run("frames 10");
			return Look(session);
		}

		private static string Look(Session session)
		{
			// Carriage returns are dropped so the assertions can match line ends on "\n" alone.
			return Player.Screen.Look().Replace("\r", "");
		}
	}
}
