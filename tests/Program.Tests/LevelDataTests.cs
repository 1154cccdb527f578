using System.Collections.Generic;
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
				Dictionary<int, List<int>> pageRegionIds, regionLevelIds;
				PuzzleLevelDataDictionary.Instance.LevelHierarchy(out pageRegionIds, out regionLevelIds);
				Assert.Equal(new[] { 1, 2 }, pageRegionIds[1]);
				Assert.Equal(new[] { 3, 4 }, pageRegionIds[2]);
				Assert.Equal(new[] { 1, 2, 3 }, regionLevelIds[1]);
			}
		}
	}
}
