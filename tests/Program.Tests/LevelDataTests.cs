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
				Assert.True(session.RunUntil(() => ApplicationController.Instance.IsCurrentState(ApplicationStateBehaviourGame.stateName), 30), session.Log);
				Assert.False(PuzzleLevelProgressDictionary.Instance.HasProgress(1));
				AppLevelDataMessage level = AppLevelDataDictionary.Instance[1];
				Assert.Equal(LevelType.Recipe, level.appLevel.goal.levelType);
				Assert.Equal(81, level.appLevel.slots.Count);
				Assert.Equal(3, level.appLevel.targetScores.Count);
				AppTileMessage placed = (AppTileMessage)AppLevelDataDictionary.Instance[5].appLevel.slots.Find(s => s.tileSlot.x == 2 && s.tileSlot.y == 4).tileSlot.tile;
				Assert.Equal(SpecialTileType.RowBlaster, placed.primary.special.specialType);
				Dictionary<int, List<int>> pageRegionIds, regionLevelIds;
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
				FinishLevelChangeEventMessage finish = new FinishLevelChangeEventMessage();
				finish.levelNumber = 1;
				finish.score = 2500;
				finish.stars = 2;
				finish.attempts = 1;
				ChangeEventController.Instance.AddChangeEvent(finish);
				session.Run("wait 21");
				Assert.Equal(2, session.Server.User.ProgressForLevel(1).stars);
				Assert.Equal(2500, session.Server.User.ProgressForLevel(1).highScore);
				Assert.Equal(0, session.Server.User.ProgressForLevel(2).stars);
				Assert.Equal(2, session.Server.User.UserInfo.level);

				session.Quit();
				Directory.Delete(session.DataPath, true);
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				Assert.True(session.RunUntil(() => ApplicationController.Instance.IsCurrentState(ApplicationStateBehaviourMap.stateName), 30), session.Log);
				Assert.Equal(2, PuzzleLevelProgressDictionary.Instance.StarsForLevel(1));
				Assert.True(PuzzleLevelProgressDictionary.Instance.HasProgress(2));
			}
		}
	

		[Fact]
		public void SettingsChangesAreKeptByTheServer()
		{
			using (Session session = new Session())
			{
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				UserInfo.Instance.MusicSoundEnabled = false;
				UserInfo.Instance.AllLocalNotificationEnabled = false;
				PuzzleUserInfo.Instance.HintsEnabled = false;
				session.Run("wait 21");
				session.Quit();
				Directory.Delete(session.DataPath, true);
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				Assert.False(UserInfo.Instance.MusicSoundEnabled);
				Assert.True(UserInfo.Instance.EffectsSoundEnabled);
				Assert.False(UserInfo.Instance.AllLocalNotificationEnabled);
				Assert.False(PuzzleUserInfo.Instance.HintsEnabled);
			}
		}
	}
}
