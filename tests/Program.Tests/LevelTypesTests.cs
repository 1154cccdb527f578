using System.Linq;
using Belsavel.Game;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class LevelTypesTests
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
				// Won only comes once the win state is entered, so the goal is checked first to
				// pin the win on this one swap.
				Assert.True(session.RunUntil(() => BoardTests.Game.WinCondition.ReachedGoal(), 600), BoardTests.Look(session));
				Assert.Equal(2, BoardTests.Game.movesLeft);
				// Takes the board line that starts with "8 " (row 8, where the swap landed) and
				// requires that no "g " token is left on it. Indexing [1] throws if Look prints no
				// such line.
				Assert.DoesNotContain("g ", BoardTests.Look(session).Split("\n8 ")[1].Split('\n')[0]);
				Assert.True(session.RunUntil(Won, 3000), BoardTests.Look(session));
			}
		}

		// Level 16's character, the cat (a glass level's rig), catches the fish the swap frees, then plays its win.
		[Fact]
		public void TheLevelsCharacterReactsToTheGame()
		{
			using (Session session = new Session())
			{
				BoardTests.StartLevel(session, 16);
				Animator cat = UnityEngine.Object.FindObjectOfType<CatAnimationController>().GetComponent<Animator>();
				// The cat must start in Reset so that the later states can only come from the
				// swap.
				Assert.True(cat.GetCurrentAnimatorStateInfo(0).IsName("Reset"));
				session.Run("swap 2 7 2 8");
				Assert.True(session.RunUntil(() => cat.GetCurrentAnimatorStateInfo(0).IsName("CatCatchFish"), 600), BoardTests.Look(session));
				Assert.True(session.RunUntil(Won, 3000), BoardTests.Look(session));
				// This is read right after the game enters Won, with no extra wait.
				Assert.True(cat.GetCurrentAnimatorStateInfo(0).IsName("CatWin"));
			}
		}

		// Level 18: the boss targets slots after the first move and throws obstacles onto them after the second; its 12 hitpoints go with the matched tiles.
		[Fact]
		public void TheBossThrowsObstaclesOntoTargetedSlotsAndIsBeatenByMatches()
		{
			using (Session session = new Session())
			{
				BoardTests.StartLevel(session, 18);
				Swap(session, 2, 7, 2, 8);
				// Goal cuts out the text between "goal: " and the first comma after " of ". After
				// one match it reads "Boss, 3 of 12".
				Assert.Equal("Boss, 3 of 12", Goal(session));
				TileSlot[] targets = BoardTests.BoardController.levelState.bossTargets.Cast<TileSlot>().ToArray();
				Assert.NotEmpty(targets);
				// The first move only marks targets. Nothing is thrown until the second move.
				Assert.Equal(0, Obstacles());
				MatchedTiles move = BoardTests.BoardController.levelState.suggestedMatch;
				Swap(session, move.slot1ToSwap.X, move.slot1ToSwap.Y, move.slot2ToSwap.X, move.slot2ToSwap.Y);
				Assert.All(targets, slot => Assert.True(Obstacle(slot), BoardTests.Look(session)));
				// At most 8 more suggested moves. The loop stops early once the goal is reached,
				// because Swap also returns on a reached goal.
				for (int i = 0; i < 8 && !BoardTests.Game.WinCondition.ReachedGoal(); i++)
				{
					move = BoardTests.BoardController.levelState.suggestedMatch;
					Swap(session, move.slot1ToSwap.X, move.slot1ToSwap.Y, move.slot2ToSwap.X, move.slot2ToSwap.Y);
				}
				Assert.True(session.RunUntil(Won, 3000), BoardTests.Look(session));
			}
		}

		// Level 19's tutorial: a dialog over a spotlight holds every swap until its okay button is pressed; then only the scripted swap, shown by an arrow, is taken.
		[Fact]
		public void ATutorialLevelShowsItsDialogThenAllowsOnlyTheScriptedSwap()
		{
			using (Session session = new Session())
			{
				BoardTests.StartLevel(session, 19);
				string look = BoardTests.Look(session);
				Assert.Contains("Match three tiles of a colour to clear them.", look);
				Assert.True(Shown("tutorial_spotlight"));
				session.Run("swap 2 7 2 8");
				session.Run("wait 2");
				// Still 10 moves, because the swap made while the dialog was up was not taken.
				Assert.Equal(10, BoardTests.Game.movesLeft);
				session.Run("click OkayButton");
				session.Run("wait 1");
				Assert.Contains("Swap these two tiles.", BoardTests.Look(session));
				Assert.True(Shown("tutorial_arrow"));
				// A swap other than the scripted one is ignored and costs no move.
				session.Run("swap 0 0 1 0");
				session.Run("wait 2");
				Assert.Equal(10, BoardTests.Game.movesLeft);
				Swap(session, 2, 7, 2, 8);
				Assert.Equal(9, BoardTests.Game.movesLeft);
			}
		}

		private static bool Shown(string prefab)
		{
			// Matches by name prefix, because Unity appends "(Clone)" to instantiated prefabs.
			// Inactive images do not count as shown.
			return UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Image>().Any(image => image.name.StartsWith(prefab) && image.gameObject.activeInHierarchy);
		}

		private static void Swap(Session session, int x1, int y1, int x2, int y2)
		{
			session.Run("swap " + x1 + " " + y1 + " " + x2 + " " + y2);
			// Either condition ends the wait, so a winning move passes even if the board never
			// reads as settled.
			Assert.True(session.RunUntil(() => BoardTests.Settled() || BoardTests.Game.WinCondition.ReachedGoal(), 600), BoardTests.Look(session));
		}

		private static string Goal(Session session)
		{
			string look = BoardTests.Look(session);
			// If "goal: " is missing, IndexOf gives -1 and start becomes 5 rather than failing.
			int start = look.IndexOf("goal: ") + 6;
			return look.Substring(start, look.IndexOf(",", look.IndexOf(" of ", start)) - start);
		}

		private static bool Won()
		{
			return GameObject.FindGameObjectWithTag("GameController").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(AppGameStateWon.stateName);
		}

		// Tiles turned breakable and slots trapped by the boss.
		private static int Obstacles()
		{
			// Walks the 9x9 board: x is i % 9 and y is i / 9. For example, i = 20 gives (2, 2).
			return Enumerable.Range(0, 81).Count(i => Obstacle(BoardTests.Board.SlotAtPosition<TileSlot>(i % 9, i / 9)));
		}

		private static bool Obstacle(TileSlot slot)
		{
			// && binds tighter than ||, so TileObject is read only when HasTile is true.
			return slot.Property<TileSlotPropertyTrapped>(TileSlotPropertyType.Trapped) != null || slot.HasTile() && slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Breakable;
		}
	}
}
