/*
 * Checks the level data a new user receives and the progress, purchases and settings that the
 * server keeps. Play adds start and finish change events straight to ChangeEventController instead
 * of playing a board. The "wait 21" calls give those queued events time to reach the server before
 * the server's user is read. LaunchOnANewDevice quits, deletes the session's data directory and
 * launches again, so any state read after it must have come from the server.
 */
using System.Collections.Generic;
using System.IO;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.GameContext;
using Belsavel.Game;
using Belsavel.Game.ChangeEvents;
using Belsavel.Levels;
using Belsavel.Puzzle;
using Xunit;

namespace Program.Tests
{
	public class LevelDataTests
	{
		[Fact]
		public void NewUserGetsTheLevelsAndStartsLevelOne()
		{
			using (Session session = new Session())
			{
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				// A new user is put straight into the Game state, within 30.
				Assert.True(session.RunUntil(() => ApplicationController.Instance.IsCurrentState(ApplicationStateBehaviourGame.stateName), 30), session.Log);
				Assert.False(PuzzleLevelProgressDictionary.Instance.HasProgress(1));
				AppLevelDataMessage level = AppLevelDataDictionary.Instance[1];
				Assert.Equal(LevelType.Recipe, level.appLevel.goal.levelType);
				// 81 slots make a 9x9 board.
				Assert.Equal(81, level.appLevel.slots.Count);
				Assert.Equal(3, level.appLevel.targetScores.Count);
				// The cast to AppTileMessage is needed to read the tile's primary special at level
				// 5's slot 2,3.
				AppTileMessage placed = (AppTileMessage)AppLevelDataDictionary.Instance[5].appLevel.slots.Find(s => s.tileSlot.x == 2 && s.tileSlot.y == 3).tileSlot.tile;
				Assert.Equal(SpecialTileType.RowBlaster, placed.primary.special.specialType);
				Dictionary<int, List<int>> pageRegionIds, regionLevelIds;
				// LevelHierarchy fills two maps: pages to region ids, and regions to level ids.
				PuzzleLevelDataDictionary.Instance.LevelHierarchy(out pageRegionIds, out regionLevelIds);
				Assert.Equal(new[] { 1, 2 }, pageRegionIds[1]);
				Assert.Equal(new[] { 3, 4 }, pageRegionIds[2]);
				Assert.Equal(new[] { 1, 2, 3 }, regionLevelIds[1]);
			}
		}

		[Fact]
		public void FinishedLevelIsKeptByTheServerAndALaterLoginGoesToTheMap()
		{
			using (Session session = new Session())
			{
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run("wait 3");
				// Two attempts at level 1: first 300 points with 0 stars, then 2500 points with 2
				// stars.
				Play(1, 300, 0, 1);
				Play(1, 2500, 2, 2);
				session.Run("wait 21");
				// Two level starts leave the server at 3 energy.
				Assert.Equal(3, session.Server.User.UserInfo.energy);
				Assert.Equal(2, session.Server.User.Attempts[1]);
				Assert.Equal(2, session.Server.User.ProgressForLevel(1).stars);
				// The stored high score is the better attempt's 2500.
				Assert.Equal(2500, session.Server.User.ProgressForLevel(1).highScore);
				Assert.Equal(0, session.Server.User.ProgressForLevel(2).stars);
				// Winning level 1 moves the user's level on to 2.
				Assert.Equal(2, session.Server.User.UserInfo.level);
				LaunchOnANewDevice(session);
				Assert.True(session.RunUntil(() => ApplicationController.Instance.IsCurrentState(ApplicationStateBehaviourMap.stateName), 30), session.Log);
				Assert.Equal(2, PuzzleLevelProgressDictionary.Instance.StarsForLevel(1));
				Assert.True(PuzzleLevelProgressDictionary.Instance.HasProgress(2));
			}
		}

		// The game's local data is gone, so what it shows came from the server.
		private static void LaunchOnANewDevice(Session session)
		{
			session.Quit();
			// Deleting the whole data directory recursively removes every saved local file.
			Directory.Delete(session.DataPath, true);
			session.Launch();
			Assert.True(session.InGame(), session.Log);
		}

		// As AppGameController.UpdateUserAtGameStart and FinishLevel.DoFinishLevelActions send them.
		private static void Play(int levelId, int score, int stars, int attempts)
		{
			StartLevelChangeEventMessage start = new StartLevelChangeEventMessage();
			start.levelNumber = levelId;
			ChangeEventController.Instance.AddChangeEvent(start);
			FinishLevelChangeEventMessage finish = new FinishLevelChangeEventMessage();
			finish.levelNumber = levelId;
			finish.score = score;
			finish.stars = stars;
			finish.attempts = attempts;
			ChangeEventController.Instance.AddChangeEvent(finish);
		}

		[Fact]
		public void BoughtBoostsAndEnergyArePaidAndKeptByTheServer()
		{
			using (Session session = new Session())
			{
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run("wait 3");
				IBoost boost = BoostController.Instance.GetBoostForItemId(2);
				// The callback adds the boost locally once the buy goes through.
				ItemManager.BuyItem(2, 1, () => BoostController.Instance.AddBoost(boost, 1, false));
				Play(1, 0, -1, 0);
				ItemManager.BuyItem(AppConstants.Instance.EnergyRefillItemId, 1);
				session.Run("wait 21");
				// Boost 3 and refill 5 from 10 gems leave 2.
				Assert.Equal(10 - 3 - 5, session.Server.User.UserInfo.favorAmount);
				Assert.Equal(5, session.Server.User.UserInfo.energy);
				// The server's inventory is keyed by bonus type and holds one type destroyer.
				Assert.Equal(1, session.Server.User.AppUserInfo.puzzleUserInfo.inventory.data[(int)BonusType.BonusTypeTypeDestroyer]);
				BoostController.Instance.RemoveSingleBoost(boost);
				session.Run("wait 21");
				// Removing the boost on the client empties the server's inventory at the next
				// sync.
				Assert.Empty(session.Server.User.AppUserInfo.puzzleUserInfo.inventory.data);
			}
		}

		[Fact]
		public void SettingsChangesAreKeptByTheServer()
		{
			using (Session session = new Session())
			{
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				// Three settings are switched off; effects sound is left alone as a control.
				UserInfo.Instance.MusicSoundEnabled = false;
				UserInfo.Instance.AllLocalNotificationEnabled = false;
				PuzzleUserInfo.Instance.HintsEnabled = false;
				session.Run("wait 21");
				LaunchOnANewDevice(session);
				Assert.False(UserInfo.Instance.MusicSoundEnabled);
				// The untouched effects setting comes back from the server still on.
				Assert.True(UserInfo.Instance.EffectsSoundEnabled);
				Assert.False(UserInfo.Instance.AllLocalNotificationEnabled);
				Assert.False(PuzzleUserInfo.Instance.HintsEnabled);
			}
		}
	}
}
