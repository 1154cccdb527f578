using System.Linq;
using Belsavel.Game;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class Board2Tests
	{
		// Levels 16 (glass) and 17 (drop): one swap breaks the glass over the fish / drops the ingredient onto its target, and the level is won.
		[Theory]
		[InlineData(16)]
		[InlineData(17)]
		public void AGlassOrDropLevelIsWonByOneSwapThatReachesItsGoal(int levelId)
		{
			using (Session session = new Session())
			{
				BoardTests.StartLevel(session, levelId);
				session.Run("swap 2 7 2 8");
				Assert.True(session.RunUntil(() => BoardTests.Game.WinCondition.ReachedGoal(), 600), BoardTests.Look(session));
				Assert.Equal(2, BoardTests.Game.movesLeft);
				Assert.True(session.RunUntil(Won, 3000), BoardTests.Look(session));
			}
		}

		// Level 18: the boss throws an obstacle after the first move; its 6 hitpoints go with the matches of the following moves.
		[Fact]
		public void TheBossThrowsObstaclesAndIsBeatenByMatches()
		{
			using (Session session = new Session())
			{
				BoardTests.StartLevel(session, 18);
				Assert.Equal(0, Obstacles());
				session.Run("swap 2 7 2 8");
				Assert.True(session.RunUntil(() => BoardTests.Settled() || BoardTests.Game.WinCondition.ReachedGoal(), 600), BoardTests.Look(session));
				Assert.True(Obstacles() > 0, BoardTests.Look(session));
				for (int i = 0; i < 5 && !BoardTests.Game.WinCondition.ReachedGoal(); i++)
				{
					MatchedTiles move = BoardTests.BoardController.levelState.suggestedMatch;
					session.Run("swap " + move.slot1ToSwap.X + " " + move.slot1ToSwap.Y + " " + move.slot2ToSwap.X + " " + move.slot2ToSwap.Y);
					Assert.True(session.RunUntil(() => BoardTests.Settled() || BoardTests.Game.WinCondition.ReachedGoal(), 600), BoardTests.Look(session));
				}
				Assert.True(session.RunUntil(Won, 3000), BoardTests.Look(session));
			}
		}

		private static bool Won()
		{
			return GameObject.FindGameObjectWithTag("GameController").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(AppGameStateWon.stateName);
		}

		// Tiles turned breakable and slots trapped by the boss.
		private static int Obstacles()
		{
			return Enumerable.Range(0, 81).Select(i => BoardTests.Board.SlotAtPosition<TileSlot>(i % 9, i / 9)).Count(slot => slot.Property<TileSlotPropertyTrapped>(TileSlotPropertyType.Trapped) != null || slot.HasTile() && slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Breakable);
		}
	}
}
