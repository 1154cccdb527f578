/*
 * Tests editing of the board: buying and finishing an expansion, switching ground and wall tiles,
 * and placing, moving, storing and selling wall decorations. It also covers the refusals when gems
 * or cash run short or a wall spot is taken. Most tests start from CellBoardTests.Start. The local
 * Start instead lets a test change the server's user state before launch, so the client loads the
 * changed cash or gems. Screen points come from Slot or from the constants below, which follow the
 * same camera mapping.
 */
using System;
using System.Linq;
using Belsavel.CellBoard;
using Player;
using UnityEngine;
using Xunit;
using static Program.Tests.CellBoardTests;

namespace Program.Tests
{
	public class CellBoardEditTests
	{
		// Screen points on the walls (on the board's edge, half a slot out): wall Z at 0,1 beside its decoration, the decoration, and the decoration's place on wall X at 0,0 and 1,0.
		private const string WallBesideThePainting = "touch -11 275";
		private const string Painting = "-11 237";
		/// <summary>
		/// By Slot's mapping, 95 is 568 minus five slots of 94.67 pixels, so z is -0.5. That puts
		/// 36 95 at x 0 and 131 95 at x 1.
		/// </summary>
		private const string OnWallX0 = "36 95";
		private const string OnWallX1 = "131 95";

		// Screen point of expansion 2's sign (its centre, 7.5,3; off the right edge, where the camera still reaches it).
		private const string ExpansionSign = "touch 746 426";

		// The city-builder started as CellBoardTests.Start does, the user's state set up first.
		private static Session Start(Action<GameServer.UserState> setup)
		{
			Session session = new Session();
			session.Server.AddCellBoard();
			// setup runs before Launch, so the client's first load already holds the changed user
			// state.
			setup(session.Server.User);
			session.Launch(scene: Scenes.CellBoardScene);
			// Waits until the scene is current and at least one cell's item has loaded; if the
			// wait fails, the assertion message is the log.
			Assert.True(session.RunUntil(() => Host.CurrentScene == Scenes.CellBoardScene && UnityEngine.Object.FindObjectsOfType<Cell>().Any(c => c.item.LoadedItem != null)), session.Log);
			session.Run("frames 10");
			return session;
		}

		[Fact]
		public void StartsSpeedsUpAndFinishesAnExpansion()
		{
			using (Session session = CellBoardTests.Start())
			{
				// Tapping the sign only opens the expansion's menu; nothing starts until
				// StartExpansionButton is clicked.
				session.Run(ExpansionSign, "frames 3");
				Assert.Contains("Expansion 2: not started", Look(session));
				session.Run("click StartExpansionButton", "frames 10");
				string look = Look(session);
				Assert.Contains("Expansion 2: expanding, 60 s left, speed-up 5 gems", look);
				Assert.Contains("expansion 2 (6,0 3x6): expanding, sign shown", look);
				// While expanding, the 3x6 area is a construction site of 18 tiles, and its wall X
				// at 6,0 does not exist yet.
				Assert.Contains("expansion 2 construction: 18 tiles, 1 wall, progress bar 0%", look);
				Assert.DoesNotContain("wall X at 6,0", look);
				// Speeding up the full 60 s costs 5 gems, 10 down to 5. The area then gets 18
				// Grass tiles and a Fence wall, and the bounds grow from 6x9 to 9x9.
				session.Run("click SpeedUpExpansionButton", "frames 10");
				look = Look(session);
				Assert.Contains("gems 5", look);
				Assert.Contains("expansion 2 (6,0 3x6): completed", look);
				Assert.Contains("ground of expansion 2: 18x Grass", look);
				Assert.Contains("wall X at 6,0: Fence", look);
				Assert.Contains("bounds 0,0 9x9", look);
				Assert.DoesNotContain("construction", look);
				// The Bench is dragged onto slot 7,3 inside the new area, where placement is
				// valid. It costs 2 gems, so the restart shows 5 - 2 = 3 gems.
				session.Run("click Category1", "click Item4", "frames 3", "drag " + Slot(3, 0) + " " + Slot(7, 3), "frames 3");
				Assert.Contains("editing: cell 5 (new) at 7,3 rotation 0, placement valid", Look(session));
				session.Run("click PlaceButton", "frames 5");
				Assert.Contains("cell 5: Bench (item 4) at 7,3", Look(session));

				session.Run("frames 60");
				string restart = session.Relaunch("--scene CellBoard", "frames 200", "look");
				// The log spans both runs and holds the server's answer to the speed-up.
				Assert.Contains("FertilizeExpansionChangeEventMessage: expansion 2 sped up for 5 gems, gems 5", session.Log);
				Assert.Contains("gems 3", restart);
				Assert.Contains("cell 5: Bench (item 4) at 7,3", restart);
				Assert.Contains("expansion 2 (6,0 3x6): completed", restart);
				Assert.Contains("ground of expansion 2: 18x Grass", restart);
				Assert.Contains("bounds 0,0 9x9", restart);
			}
		}

		[Fact]
		public void AnExpansionWhoseTimerRanOutFinishes()
		{
			using (Session session = CellBoardTests.Start())
			{
				// At 30 s of the 60 left, the speed-up costs 3 gems instead of 5 and the bar reads
				// 50%.
				session.Run(ExpansionSign, "frames 3", "click StartExpansionButton", "wait 30", "frames 3");
				string look = Look(session);
				Assert.Contains("Expansion 2: expanding, 30 s left, speed-up 3 gems", look);
				Assert.Contains("progress bar 50%", look);
				// Once the timer runs out the expansion finishes by itself, and gems stay at 10.
				session.Run("wait 31", "frames 5");
				look = Look(session);
				Assert.Contains("gems 10", look);
				Assert.Contains("expansion 2 (6,0 3x6): completed", look);
				Assert.Contains("bounds 0,0 9x9", look);
			}
		}

		[Fact]
		public void SwitchesGroundAndWallTiles()
		{
			using (Session session = CellBoardTests.Start())
			{
				// Item102 is Stone with none in storage, so each tap has to buy one.
				session.Run("click Category3", "click Item102", "frames 3");
				string look = Look(session);
				Assert.Contains("game mode: GroundEditMode (tile Stone)", look);
				Assert.Contains("Tap to place Stone, 0 in storage", look);
				// One tap costs 8 cash, 500 to 492. The Grass it replaces goes into storage, and
				// the ground counts move from 35 Grass, 1 Stone to 34 and 2.
				session.Run("touch " + Slot(2, 4), "frames 5");
				look = Look(session);
				Assert.Contains("cash 492", look);
				Assert.Contains("ground: 34x Grass, 2x Stone", look);
				Assert.Contains("storage: 2x Tree, 1x Grass, 1x Fence", look);
				session.Run("click DoneButton", "frames 3");

				// Item201 is the Fence with one in storage, so it costs no cash. The replaced
				// Brick Wall goes into storage, and the Painting stays on the wall.
				session.Run("click Category4", "click Item201", "frames 3");
				Assert.Contains("Tap to place Fence, 1 in storage", Look(session));
				session.Run(WallBesideThePainting, "frames 5");
				look = Look(session);
				Assert.Contains("wall Z at 0,1: Fence with Painting", look);
				Assert.Contains("storage: 2x Tree, 1x Grass, 1x Brick Wall", look);
				Assert.Contains("cash 492", look);

				session.Run("frames 60");
				string restart = session.Relaunch("--scene CellBoard", "frames 200", "look");
				Assert.Contains("PlaceWallTileChangeEventMessage: wall at 120,0: item 201 for item 202 (stored)", session.Log);
				Assert.Contains("ground: 34x Grass, 2x Stone", restart);
				Assert.Contains("wall Z at 0,1: Fence with Painting", restart);
				Assert.Contains("storage: 2x Tree, 1x Grass, 1x Brick Wall", restart);
			}
		}

		[Fact]
		public void PlacesMovesStoresAndSellsWallDecorations()
		{
			using (Session session = CellBoardTests.Start())
			{
				session.Run("click Category5", "click Item302", "frames 5");
				Assert.Contains("editing: decoration Clock (new) at 0,0, placement valid", Look(session));
				// Placing the new Clock costs 12 cash, 500 to 488.
				session.Run("click PlaceButton", "frames 5");
				string look = Look(session);
				Assert.Contains("wall X at 0,0: Fence with Clock", look);
				Assert.Contains("cash 488", look);

				session.Run("drag " + OnWallX0 + " " + OnWallX1, "frames 3");
				Assert.Contains("editing: decoration Clock at 1,0, placement valid", Look(session));
				session.Run("click PlaceButton", "frames 5");
				look = Look(session);
				// Stripping carriage returns makes the check work with either line ending. A
				// newline right after Fence means no decoration is left on 0,0.
				Assert.Contains("wall X at 0,0: Fence\n", look.Replace("\r", ""));
				Assert.Contains("wall X at 1,0: Fence with Clock", look);

				// A short drag selects the Clock on 1,0; StoreButton then moves it to storage and
				// leaves the wall bare.
				session.Run("drag " + OnWallX1 + " 150 95", "click StoreButton", "frames 3");
				look = Look(session);
				Assert.Contains("wall X at 1,0: Fence\n", look.Replace("\r", ""));
				Assert.Contains("1x Clock", look);

				// Selling the Painting returns 4 cash, 488 to 492, and leaves the plain Brick
				// Wall.
				session.Run("drag " + Painting + " -11 267", "click SellButton", "frames 3");
				look = Look(session);
				Assert.Contains("wall Z at 0,1: Brick Wall\n", look.Replace("\r", ""));
				Assert.Contains("cash 492", look);

				// With a Clock in storage, the same market item places the stored one: storage
				// empties and, as the restart shows, cash stays at 492.
				session.Run("click Category5", "click Item302", "frames 5", "click PlaceButton", "frames 5");
				look = Look(session);
				Assert.Contains("wall X at 0,0: Fence with Clock", look);
				Assert.DoesNotContain("1x Clock", look);

				session.Run("frames 60");
				string restart = session.Relaunch("--scene CellBoard", "frames 200", "look");
				// The server's log entry shows the decoration came from storage rather than being
				// bought.
				Assert.Contains("UnstoreWallDecoChangeEventMessage: decoration 302 on the wall at 0,0 from storage", session.Log);
				Assert.Contains("wall X at 0,0: Fence with Clock", restart);
				Assert.Contains("wall Z at 0,1: Brick Wall\n", restart.Replace("\r", ""));
				Assert.Contains("cash 492", restart);
			}
		}

		[Fact]
		public void EntersAndLeavesTheEditModes()
		{
			using (Session session = CellBoardTests.Start())
			{
				session.Run("click Category3", "click Item101", "frames 3");
				Assert.Contains("game mode: GroundEditMode (tile Grass)", Look(session));
				session.Run("touch " + Slot(1, 1), "frames 3");
				Assert.Contains("game mode: GroundEditMode", Look(session));
				// In ground mode a tap on a board slot keeps the mode. By Slot's mapping, 320 20
				// lies at z of about -1.3, off the board, and a tap there leaves the mode and
				// hides the hint.
				session.Run("touch 320 20", "frames 3");
				string look = Look(session);
				Assert.DoesNotContain("game mode", look);
				Assert.DoesNotContain("Tap to place", look);

				session.Run("click Category4", "click Item202", "frames 3");
				Assert.Contains("game mode: WallEditMode (tile Brick Wall)", Look(session));
				// In wall mode a tap on an inside slot, 3,3, which is not a wall, leaves the mode.
				session.Run("touch " + Slot(3, 3), "frames 3");
				Assert.DoesNotContain("game mode", Look(session));

				// DoneButton also leaves wall mode.
				session.Run("click Category4", "click Item202", "frames 3", "click DoneButton", "frames 3");
				Assert.DoesNotContain("game mode", Look(session));
			}
		}

		[Fact]
		public void ASpeedUpTheUserCannotAffordIsRefused()
		{
			// The user starts with 4 gems, one short of the 5-gem speed-up.
			using (Session session = Start(user => user.UserInfo.favorAmount = 4))
			{
				session.Run(ExpansionSign, "frames 3", "click StartExpansionButton", "frames 3", "click SpeedUpExpansionButton", "frames 10");
				string look = Look(session);
				Assert.Contains("gems 4", look);
				Assert.Contains("expansion 2 (6,0 3x6): expanding", look);
				// The log is read after Quit: the start reached the server, but no speed-up did.
				session.Quit();
				Assert.Contains("StartExpansionChangeEventMessage: expansion 2 started", session.Log);
				Assert.DoesNotContain("FertilizeExpansionChangeEventMessage", session.Log);
			}
		}

		[Fact]
		public void ATileTheUserCannotAffordIsNotPlacedUnlessStored()
		{
			// Cash 6 is below the 8 a Stone tile costs, so the tap changes nothing. The stored
			// Fence still goes on the wall because it costs no cash.
			using (Session session = Start(user => user.UserInfo.cash = 6))
			{
				session.Run("click Category3", "click Item102", "frames 3", "touch " + Slot(2, 4), "frames 5");
				string look = Look(session);
				Assert.Contains("ground: 35x Grass, 1x Stone", look);
				Assert.Contains("cash 6", look);
				session.Run("click DoneButton", "click Category4", "click Item201", "frames 3", WallBesideThePainting, "frames 5");
				look = Look(session);
				Assert.Contains("wall Z at 0,1: Fence with Painting", look);
				Assert.Contains("cash 6", look);
			}
		}

		[Fact]
		public void ADecorationOnAnOccupiedWallIsNotPlaced()
		{
			using (Session session = CellBoardTests.Start())
			{
				// The drag puts the Clock on 0,1, where the Painting already hangs on wall Z, so
				// placement is invalid.
				session.Run("click Category5", "click Item302", "frames 5", "drag " + OnWallX0 + " 36 190", "frames 3");
				Assert.Contains("editing: decoration Clock (new) at 0,1, placement invalid", Look(session));
				// PlaceButton keeps the editor open and spends nothing; only CancelButton drops
				// the new Clock.
				session.Run("click PlaceButton", "frames 5");
				string look = Look(session);
				Assert.Contains("editing: decoration Clock (new)", look);
				Assert.Contains("wall Z at 0,1: Brick Wall with Painting", look);
				Assert.Contains("cash 500", look);
				session.Run("click CancelButton", "frames 3");
				Assert.DoesNotContain("Clock (new)", Look(session));
			}
		}
	}
}
