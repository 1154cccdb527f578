using System.Linq;
using Belsavel.Game;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class BoardTests
	{
		// Launches a new user, who goes straight into level 1, and waits for the board to settle; another level is started as the map's level start does.
		private static void StartLevel(Session session, int levelId = 1)
		{
			if (Host.CurrentScene != Scenes.GameScene)
			{
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				Assert.True(session.RunUntil(Settled, 600), session.Log);
			}
			if (levelId != 1)
			{
				AppBoardLevelState previous = BoardController.levelState;
				ApplicationController.Instance.TransitionToGame(levelId, 4);
				Assert.True(session.RunUntil(() => BoardController.levelState != previous && Settled(), 600), session.Log);
			}
		}

		// The board waits for a touch: Idle after its first pass, with a move found.
		private static bool Settled()
		{
			return AppGameController.Instance.IsPlaying() && AppGameController.Instance.BoardIsIdle() && BoardController.levelState.suggestedMatch != null;
		}

		private static AppPuzzleGame Game
		{
			get { return AppGameController.Instance.PuzzleGame; }
		}

		private static AppBoardController BoardController
		{
			get { return GameObject.FindGameObjectWithTag("BoardController").GetComponent<AppBoardController>(); }
		}

		private static AppPuzzleBoard Board
		{
			get { return (AppPuzzleBoard)BoardController.Board; }
		}

		private static TileSlot[] Tiles()
		{
			return Enumerable.Range(0, 81).Select(i => Board.SlotAtPosition<TileSlot>(i % 9, i / 9)).Where(slot => slot.HasTile()).ToArray();
		}

		// Swaps as a person does, then waits for the board to settle.
		private static void Swap(Session session, int x1, int y1, int x2, int y2)
		{
			session.Run("swap " + x1 + " " + y1 + " " + x2 + " " + y2);
			Assert.True(session.RunUntil(Settled, 600), session.Log);
		}

		// Swaps, then waits for the cleared tiles' slots to start filling, when the specials the match made are in place.
		private static void SwapUntilFalling(Session session, int x1, int y1, int x2, int y2)
		{
			session.Run("swap " + x1 + " " + y1 + " " + x2 + " " + y2);
			Animator board = GameObject.FindGameObjectWithTag("BoardController").GetComponent<Animator>();
			Assert.True(session.RunUntil(() => board.GetCurrentAnimatorStateInfo(0).IsName(AppBoardStateFalling.stateName), 120), Look(session));
		}

		private static string Look(Session session)
		{
			session.Run("look");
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
				Swap(session, 0, 0, 1, 0);
				Assert.Equal(20, Game.movesLeft);
				Assert.Equal(Tile.Color.Color1, Board.SlotAtPosition<TileSlot>(0, 0).TileObject.TileColor);
				Assert.Equal(Tile.Color.Color1, Board.SlotAtPosition<TileSlot>(1, 0).TileObject.TileColor);
				Swap(session, 2, 1, 2, 0);
				string look = Look(session);
				Assert.Contains("board: level 13, moves left 19, score 90,", look);
				Assert.Contains("goal: Recipe, 3 of 40, left Color1 x37", look);
				Assert.Equal(81, Tiles().Length);
			}
		}

		private static SpecialTileType Special(int x, int y)
		{
			Tile tile = Board.SlotAtPosition<TileSlot>(x, y).TileObject;
			return tile.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Special ? tile.PrimaryPropertyForType<TilePrimaryPropertySpecial>().message.specialType : SpecialTileType.None;
		}

		[Fact]
		public void LinesOfFourAndFiveAndAnLMakeSpecialsAtTheSwappedSlot()
		{
			using (Session session = new Session())
			{
				StartLevel(session, 13);
				SwapUntilFalling(session, 2, 3, 2, 2);
				Assert.Equal(SpecialTileType.ColumnBlaster, Special(2, 2));
				Assert.Equal(Tile.Color.Color2, Board.SlotAtPosition<TileSlot>(2, 2).TileObject.TileColor);
				StartLevel(session, 13);
				SwapUntilFalling(session, 2, 6, 2, 5);
				Assert.Equal(SpecialTileType.TypeDestroyer, Special(2, 5));
				StartLevel(session, 13);
				SwapUntilFalling(session, 8, 1, 8, 2);
				Assert.Equal(SpecialTileType.CrossBlaster, Special(8, 2));
			}
		}
	}
}
