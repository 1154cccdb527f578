/*
 * Drives the match-three board through a Session, the console player's test harness: text commands
 * such as "swap 0 0 1 0", "wait 2" and "look" play the game, RunUntil polls a condition frame by
 * frame, and the board is read through static lookups of the scene's controllers. StartLevel
 * launches the game only when the game scene is not yet loaded, so a test that calls it again
 * restarts a level in the same session. Slots are read as a 9 by 9 grid in row order, and failing
 * asserts carry the latest look output.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Belsavel.Game;
using Belsavel.InputHandling;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class BoardTests
	{
		// Launches a new user, who goes straight into level 1, and waits for the board to settle; another level is started as the map's level start does. Then waits for the loading screen to give way to the level's screen.
		internal static void StartLevel(Session session, int levelId = 1)
		{
			// A second call in the same session finds the game scene loaded and skips the launch;
			// with levelId 1 it then only waits, so level 1 is not restarted.
			if (Host.CurrentScene != Scenes.GameScene)
			{
				// Must come before Launch: it drops every instance handler on these static events,
				// so running it afterwards would also strip the handlers the new scene's objects
				// just added.
				ForgetEarlierRuns();
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				Assert.True(session.RunUntil(Settled, 600), session.Log);
			}
			if (levelId != 1)
			{
				// Kept to tell the new level from the old: the old board is already settled, so
				// Settled alone would pass before the transition took effect.
				AppBoardLevelState previous = BoardController.levelState;
				ApplicationController.Instance.TransitionToGame(levelId, 4);
				Assert.True(session.RunUntil(() => BoardController.levelState != previous && Settled(), 600), session.Log);
			}
			session.Run("wait 2");
		}

		// A new process starts without the handlers that earlier runs in this one left on the level's static events (views and states of a level in play, never dismissed).
		private static void ForgetEarlierRuns()
		{
			foreach (Type type in new[] { typeof(AppGameController), typeof(ScoreCalculator), typeof(TouchInput) })
			{
				foreach (EventInfo e in type.GetEvents(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					// Reads the event's backing field by its name, which exists only for
					// field-like events; an event with its own add and remove would give null here
					// and the next line would throw.
					FieldInfo field = type.GetField(e.Name, BindingFlags.Static | BindingFlags.NonPublic);
					Delegate handlers = (Delegate)field.GetValue(null);
					if (handlers != null)
					{
						// Keeps handlers with no target (static methods) or whose target type is
						// marked CompilerGenerated, such as the class holding a lambda's captured
						// variables, and drops the rest: [a view's method, a static method, a
						// capturing lambda] becomes the last two, and when none remain
						// Delegate.Combine of an empty array gives null, clearing the event.
						field.SetValue(null, Delegate.Combine(handlers.GetInvocationList().Where(h => h.Target == null || h.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)).ToArray()));
					}
				}
			}
		}

		// The board waits for a touch: Idle after its first pass, with a move found.
		internal static bool Settled()
		{
			return AppGameController.Instance.IsPlaying() && AppGameController.Instance.BoardIsIdle() && BoardController.levelState.suggestedMatch != null;
		}

		internal static AppPuzzleGame Game
		{
			get { return AppGameController.Instance.PuzzleGame; }
		}

		internal static AppBoardController BoardController
		{
			// Looked up by tag on every access rather than cached, so it follows the scene's new
			// objects after a reload.
			get { return GameObject.FindGameObjectWithTag("BoardController").GetComponent<AppBoardController>(); }
		}

		internal static AppPuzzleBoard Board
		{
			get { return (AppPuzzleBoard)BoardController.Board; }
		}

		internal static TileSlot[] Tiles()
		{
			// Index i walks the grid row by row with x = i % 9 and y = i / 9, so i = 10 is slot
			// (1, 1); only slots holding a tile are kept, in that order.
			return Enumerable.Range(0, 81).Select(i => Board.SlotAtPosition<TileSlot>(i % 9, i / 9)).Where(slot => slot.HasTile()).ToArray();
		}

		// Swaps as a person does, then waits for the board to settle.
		private static void Swap(Session session, int x1, int y1, int x2, int y2)
		{
			session.Run("swap " + x1 + " " + y1 + " " + x2 + " " + y2);
			// Look(session) is evaluated before Assert.True runs, so every swap also runs the look
			// command, even when the board settles.
			Assert.True(session.RunUntil(Settled, 600), Look(session));
		}

		// Swaps, then waits for the cleared tiles' slots to start filling, when the specials the match made are in place.
		private static void SwapUntilFalling(Session session, int x1, int y1, int x2, int y2)
		{
			session.Run("swap " + x1 + " " + y1 + " " + x2 + " " + y2);
			// The board's own Animator, on the same tagged object, names the phase; its layer 0
			// state is polled for Falling for up to 300 frames.
			Animator board = GameObject.FindGameObjectWithTag("BoardController").GetComponent<Animator>();
			Assert.True(session.RunUntil(() => board.GetCurrentAnimatorStateInfo(0).IsName(AppBoardStateFalling.stateName), 300), Look(session));
		}

		internal static string Look(Session session)
		{
			session.Run("look");
			// Cuts the log at the last "scene: " so only this look's output is returned; if that
			// text is absent, LastIndexOf gives -1 and Substring throws.
			return session.Log.Substring(session.Log.LastIndexOf("scene: "));
		}

		[Fact]
		public void NewUserStartsLevelOneWithAFullBoardWithoutAMatchAndTheLevelsMoves()
		{
			using (Session session = new Session())
			{
				StartLevel(session);
				string look = Look(session);
				Assert.Contains("board: level 1, moves left 20, score 0, stars 0 (targets 1000 2000 3000), board Idle, game Playing", look);
				Assert.Contains("goal: Recipe, 0 of 20, left Color1 x10, Color2 x10", look);
				Assert.Equal(49, Tiles().Count());
				Assert.True(Board.MatchFinder.MoveCount() >= Game.levelData.appLevel.minMatches);
				// No tile already sits in a match: FindMatchForTileSlot leaves the MatchedTiles
				// empty for every occupied slot.
				Assert.All(Tiles(), slot =>
				{
					MatchedTiles match = new MatchedTiles();
					Board.MatchFinder.FindMatchForTileSlot(slot, match);
					Assert.Empty(match.TileSlots);
				});
			}
		}
	

		[Fact]
		public void SwapClearsAMatchRefillsAndUsesAMoveAndAnInvalidSwapSpringsBack()
		{
			using (Session session = new Session())
			{
				StartLevel(session, 13);
				// Not a match, so the swap springs back: no move is used and both slots keep
				// Color1.
				Swap(session, 0, 0, 1, 0);
				Assert.Equal(20, Game.movesLeft);
				Assert.Equal(Tile.Color.Color1, Board.SlotAtPosition<TileSlot>(0, 0).TileObject.TileColor);
				Assert.Equal(Tile.Color.Color1, Board.SlotAtPosition<TileSlot>(1, 0).TileObject.TileColor);
				SwapUntilFalling(session, 2, 1, 2, 0);
				// Exactly three slots are empty, with X 0, 1 and 2 in Empty's row-by-row order.
				Assert.Equal(new[] { 0, 1, 2 }, Empty().Select(slot => slot.X));
				string look = Look(session);
				Assert.Contains("board: level 13, moves left 19, score 90,", look);
				// The goal text is polled frame by frame rather than read at once, calling Look on
				// each try.
				Assert.True(session.RunUntil(() => Look(session).Contains("goal: Recipe, 3 of 4, left Color1 x1"), 300), Look(session));
				Assert.True(session.RunUntil(() => Tiles().Length == 81, 300), Look(session));
			}
		}

		private static SpecialTileType Special(int x, int y)
		{
			Tile tile = Board.SlotAtPosition<TileSlot>(x, y).TileObject;
			// A tile whose primary property is not Special counts as None, so the result can be
			// compared for any tile.
			return tile.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Special ? tile.PrimaryPropertyForType<TilePrimaryPropertySpecial>().message.specialType : SpecialTileType.None;
		}

		[Fact]
		public void LinesOfFourAndFiveAnLAndASquareMakeSpecialsAtTheSwappedSlot()
		{
			using (Session session = new Session())
			{
				// Each StartLevel here restarts level 13 through the map transition before the
				// next swap.
				StartLevel(session, 13);
				SwapUntilFalling(session, 2, 3, 2, 2);
				// The special appears at the second slot of the swap, where the moved tile landed,
				// and has Color2.
				Assert.Equal(SpecialTileType.ColumnBlaster, Special(2, 2));
				Assert.Equal(Tile.Color.Color2, Board.SlotAtPosition<TileSlot>(2, 2).TileObject.TileColor);
				StartLevel(session, 13);
				SwapUntilFalling(session, 2, 6, 2, 5);
				Assert.Equal(SpecialTileType.TypeDestroyer, Special(2, 5));
				StartLevel(session, 13);
				SwapUntilFalling(session, 8, 1, 8, 2);
				Assert.Equal(SpecialTileType.CrossBlaster, Special(8, 2));
				StartLevel(session, 13);
				SwapUntilFalling(session, 7, 8, 6, 8);
				Assert.Equal(SpecialTileType.Firework, Special(6, 8));
			}
		}
	

		[Fact]
		public void ASpecialInAMatchClearsItsLineSwappedSpecialsCombineAndAFireworkFiresWhenTheBoardSettles()
		{
			using (Session session = new Session())
			{
				StartLevel(session, 13);
				SwapUntilFalling(session, 6, 5, 6, 4);
				// Row 4 is cleared: Enumerable.Range(0, 9) gives X 0 to 8, every slot of that row.
				Assert.Equal(Enumerable.Range(0, 9), Empty().Where(slot => slot.Y == 4).Select(slot => slot.X));
				// The expected score works out to 8 * 20 + 20 + 60 = 240.
				Assert.Equal(8 * 20 + 20 + 60, Game.ScoreCalculator.Score);
				StartLevel(session, 13);
				SwapUntilFalling(session, 1, 8, 2, 8);
				// Row 8 and column 2 cleared together: their 9 + 9 slots share (2, 8), so 17 are
				// empty.
				Assert.Equal(9 + 8, Empty().Count(slot => slot.Y == 8 || slot.X == 2));
				Assert.Equal(19, Game.movesLeft);
				StartLevel(session, 13);
				SwapUntilFalling(session, 3, 7, 4, 7);
				// No Color4 tile is left after the swap, and 81 - 23 - 1 = 57 tiles remain.
				Assert.DoesNotContain(Tiles(), slot => slot.TileObject.TileColor == Tile.Color.Color4);
				Assert.Equal(81 - 23 - 1, Tiles().Length);
				StartLevel(session, 13);
				SwapUntilFalling(session, 7, 8, 6, 8);
				// The firework made by the square swap must go off by itself, leaving no Firework
				// tile within 300 frames.
				Assert.True(session.RunUntil(() => !Tiles().Any(slot => Special(slot.X, slot.Y) == SpecialTileType.Firework), 300), Look(session));
			}
		}

		private static TileSlot[] Empty()
		{
			// Same row-by-row walk as Tiles, keeping the slots without a tile; this order fixes
			// the X sequence asserted after the first match.
			return Enumerable.Range(0, 81).Select(i => Board.SlotAtPosition<TileSlot>(i % 9, i / 9)).Where(slot => !slot.HasTile()).ToArray();
		}
	

		[Fact]
		public void ReachingTheGoalTurnsTheMovesLeftIntoABonusThenWinsAndFinishesTheLevel()
		{
			using (Session session = new Session())
			{
				StartLevel(session, 13);
				session.Run("swap 2 1 2 0");
				// Accepts a reached goal as well as a settled board as the end of this first move.
				Assert.True(session.RunUntil(() => Settled() || Game.WinCondition.ReachedGoal(), 600), Look(session));
				session.Run("swap 7 8 6 8");
				Animator game = GameObject.FindGameObjectWithTag("GameController").GetComponent<Animator>();
				// Up to 3000 frames for the remaining moves to be spent and the game animator to
				// reach its Won state.
				Assert.True(session.RunUntil(() => game.GetCurrentAnimatorStateInfo(0).IsName(AppGameStateWon.stateName), 3000), Look(session));
				Assert.Equal(0, Game.movesLeft);
				Assert.True(Game.ScoreCalculator.Score > 1000, Look(session));
				// 21 game seconds pass before the server's record of level 13 is compared with the
				// final score and stars.
				session.Run("wait 21");
				Assert.Equal(Game.ScoreCalculator.Score, session.Server.User.ProgressForLevel(13).highScore);
				Assert.Equal(Game.ScoreCalculator.Stars, session.Server.User.ProgressForLevel(13).stars);
			}
		}

		[Fact]
		public void RunningOutOfMovesOffersMoreThenLosesTheLevel()
		{
			using (Session session = new Session())
			{
				StartLevel(session);
				AppGameController.Instance.UseAllMoves();
				Animator game = GameObject.FindGameObjectWithTag("GameController").GetComponent<Animator>();
				// Spending every move leads the game animator to its upsell state, from where
				// LoseLevel moves it to Lost.
				Assert.True(session.RunUntil(() => game.GetCurrentAnimatorStateInfo(0).IsName(AppGameStateUpsell.stateName), 30), Look(session));
				AppGameController.Instance.LoseLevel();
				Assert.True(session.RunUntil(() => game.GetCurrentAnimatorStateInfo(0).IsName(AppGameStateLost.stateName), 30), Look(session));
				session.Run("wait 21");
				Assert.True(session.Server.User.Attempts.ContainsKey(1), session.Log);
				Assert.Equal(0, session.Server.User.Attempts[1]);
			}
		}
	

		// Every goal and obstacle of the server's levels: each level starts settled and its suggested move plays out to a settled board (or the goal), one move used.
		[Fact]
		public void EachLevelStartsAndItsSuggestedMovePlaysOut()
		{
			using (Session session = new Session())
			{
				// Levels 2 to 12 play in one session, each restarted by StartLevel, and each must
				// show exactly one move made.
				for (int levelId = 2; levelId <= 12; levelId++)
				{
					StartLevel(session, levelId);
					MatchedTiles move = BoardController.levelState.suggestedMatch;
					session.Run("swap " + move.slot1ToSwap.X + " " + move.slot1ToSwap.Y + " " + move.slot2ToSwap.X + " " + move.slot2ToSwap.Y);
					Assert.True(session.RunUntil(() => Settled() || Game.WinCondition.ReachedGoal(), 600), Look(session));
					Assert.True(Game.movesMade == 1, Look(session));
				}
			}
		}
	

		[Fact]
		public void ABoardWithoutAMoveIsReshuffledAndAnIdleBoardHintsAtAMove()
		{
			using (Session session = new Session())
			{
				StartLevel(session, 14);
				// Level 14 starts without a move, so it is reshuffled once before it settles.
				Assert.Equal(1, BoardController.levelState.timesReshuffled);
				Assert.Equal(81, Tiles().Length);
				// (x + y) % 6 + 1 gives 1 to 6 along the diagonals, e.g. 5 at (1, 3); at least one
				// tile's color value must differ from it after the reshuffle.
				Assert.Contains(Tiles(), slot => (int)slot.TileObject.TileColor != (slot.X + slot.Y) % 6 + 1);
				Assert.Equal(25, Game.movesLeft);
				// No hint shows at once; after six idle seconds the suggested move's second tile
				// is in the Hint state.
				Assert.DoesNotContain(Tiles(), slot => slot.TileObject.TileState == Tile.State.Hint);
				session.Run("wait 6");
				MatchedTiles hint = BoardController.levelState.suggestedMatch;
				Assert.Equal(Tile.State.Hint, hint.slot2ToSwap.TileObject.TileState);
				session.Run("swap " + hint.slot1ToSwap.X + " " + hint.slot1ToSwap.Y + " " + hint.slot2ToSwap.X + " " + hint.slot2ToSwap.Y);
				Assert.True(session.RunUntil(() => Game.movesLeft == 24, 60), Look(session));
			}
		}
	

		[Fact]
		public void TwoCrossBlastersClearThreeRowsAndThreeColumnsAndTwoTypeDestroyersTheWholeBoard()
		{
			using (Session session = new Session())
			{
				StartLevel(session, 15);
				SwapUntilFalling(session, 3, 1, 4, 1);
				// The cross blasters clear rows 0 to 2 and columns 3 to 5: 27 + 27 - 9 shared
				// slots = 45 empty.
				Assert.Equal(45, Empty().Length);
				Assert.All(Empty(), slot => Assert.True(slot.Y <= 2 || slot.X >= 3 && slot.X <= 5));
				StartLevel(session, 15);
				SwapUntilFalling(session, 7, 7, 7, 8);
				Assert.Equal(81, Empty().Length);
				Assert.Equal(19, Game.movesLeft);
			}
		}
	

		// The glass, drop and boss goals count what the board collects, as the board plays its own suggested moves (AppBoardController.autoPlay).
		[Theory]
		[InlineData(2)]
		[InlineData(3)]
		[InlineData(4)]
		public void AutoPlayCollectsTowardsTheGoal(int levelId)
		{
			using (Session session = new Session())
			{
				StartLevel(session, levelId);
				BoardController.autoPlay = true;
				BoardController.AutoPlay();
				Assert.True(session.RunUntil(() => Game.WinCondition.ReachedGoal() || Game.movesLeft == 0, 6000), Look(session));
				BoardController.autoPlay = false;
				IAppWinCondition goal = Game.WinCondition;
				// Some collection was counted: fewer remain than the goal asked for at the start.
				Assert.True(goal.OriginalWinConditionAmount() > goal.WinConditionRemaining(), Look(session));
			}
		}
	

		// Level 6: traps in row 3, a wall on the right of column 3 in rows 1-4.
		[Fact]
		public void ATrappedTileAndAWallKeepTilesFromSwapping()
		{
			using (Session session = new Session())
			{
				StartLevel(session, 6);
				// (1, 1)-(2, 1) is a free swap; (2, 3) holds a trapped tile; a wall right of
				// column 3 blocks (3, 1)-(4, 1) but not the vertical (3, 1)-(3, 0).
				Assert.True(Board.IsValidMove(Board.SlotAtPosition<TileSlot>(1, 1), Board.SlotAtPosition<TileSlot>(2, 1)));
				Assert.False(Board.IsValidMove(Board.SlotAtPosition<TileSlot>(2, 3), Board.SlotAtPosition<TileSlot>(2, 2)));
				Assert.False(Board.IsValidMove(Board.SlotAtPosition<TileSlot>(3, 1), Board.SlotAtPosition<TileSlot>(4, 1)));
				Assert.True(Board.IsValidMove(Board.SlotAtPosition<TileSlot>(3, 1), Board.SlotAtPosition<TileSlot>(3, 0)));
				Tile trapped = Board.SlotAtPosition<TileSlot>(2, 3).TileObject;
				Swap(session, 2, 3, 2, 2);
				// The trapped tile is still the same object in its slot and no move was used.
				Assert.Same(trapped, Board.SlotAtPosition<TileSlot>(2, 3).TileObject);
				Assert.Equal(25, Game.movesLeft);
			}
		}
	}
}
