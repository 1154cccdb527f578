/*
 * Holds the helpers that the other CellBoard test classes share: Start, Look and Slot. It also
 * tests loading the saved board, tapping, placing, moving and rotating cells, storage limits,
 * build timers, upgrades, the market and a purchase the server refuses. Start brings the game to a
 * loaded board, Look returns only the text the look command adds, and Slot turns a board slot into
 * the screen point that touch and drag take. Tests that relaunch read the board again after a
 * restart.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Belsavel.CellBoard;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class CellBoardTests
	{
		// The server with the city-builder's data, the game started with its scene, run until the board's cells are shown.
		internal static Session Start()
		{
			Session session = new Session();
			session.Server.AddCellBoard();
			session.Launch(scene: Scenes.CellBoardScene);
			// Both the current scene and a cell with a loaded item must hold. On timeout the
			// assertion prints the log, and ten more frames run before the test acts.
			Assert.True(session.RunUntil(() => Host.CurrentScene == Scenes.CellBoardScene && Object.FindObjectsOfType<Cell>().Any(c => c.item.LoadedItem != null)), session.Log);
			session.Run("frames 10");
			return session;
		}

		internal static string Look(Session session)
		{
			// Flushing first keeps earlier output out of the slice. The log length before the
			// command marks where look's text begins.
			session.Output.Flush();
			int start = session.Log.Length;
			session.Run("look");
			return session.Log.Substring(start);
		}

		[Fact]
		public void LoadsTheSavedBoard()
		{
			using (Session session = Start())
			{
				string look = Look(session);
				// The ground counts, 35 + 1 = 36 tiles, make a 6x6 base. Expansion 1, 6x3 at 0,6,
				// stretches the bounds to 6x9.
				Assert.Contains("cell board: Board v1 (w:720,h:720), cash 500, gems 10", look);
				Assert.Contains("cell 1: House (item 1) at 1,1 rotation 0, ready", look);
				Assert.Contains("cell 3: Shed (item 10) at 0,4 rotation 0, ready", look);
				Assert.Contains("storage: 2x Tree, 1x Fence", look);
				Assert.Contains("ground: 35x Grass, 1x Stone", look);
				Assert.Contains("ground of expansion 1: 18x Grass", look);
				Assert.DoesNotContain("ground of expansion 2", look);
				Assert.Contains("wall Z at 0,1: Brick Wall with Painting", look);
				Assert.Contains("expansion 1 (0,6 6x3): completed", look);
				Assert.Contains("expansion 2 (6,0 3x6): not started, sign shown", look);
				Assert.Contains("bounds 0,0 6x9", look);
			}
		}

		[Fact]
		public void ATapReachesTheCellUnderIt()
		{
			using (Session session = Start())
			{
				// 178 284 is the centre of the House's 2x2 footprint at 1,1, which is slot 1.5,1.5
				// in Slot's mapping. 415 521 is the centre of slot 4,4.
				session.Run("touch 178 284");
				Assert.Contains("selected: cell 1", Look(session));
				session.Run("touch 415 521");
				Assert.Contains("selected: cell 4", Look(session));
			}
		}
	

		// Screen points (the camera looks straight down at 3,4.5; 94.67 pixels a slot): the centre of slot x,z.
		internal static string Slot(int x, int z)
		{
			// Example: Slot(0,0) gives 320 - 3 × 94.67 ≈ 36 and 568 - 4.5 × 94.67 ≈ 142, so "36
			// 142". Slot(4,0) gives "415 142".
			return Mathf.RoundToInt(320 + (x - 3f) * 1136f / 12f) + " " + Mathf.RoundToInt(568 + (z - 4.5f) * 1136f / 12f);
		}

		[Fact]
		public void PlacesMovesAndRotatesACell()
		{
			using (Session session = Start())
			{
				session.Run("click Category1", "click Item4");
				string look = Look(session);
				Assert.Contains("market Item3: Tree, 20 cash, 2 in storage", look);
				Assert.Contains("editing: cell 5 (new) at 3,0 rotation 0, placement valid", look);
				Assert.Contains("grid highlight: 3,0 green", look);
				// The Bench costs 2 gems, 10 to 8, and is placed with the 90-degree turn.
				session.Run("drag " + Slot(3, 0) + " " + Slot(3, 3), "click RotateButton", "frames 10", "click PlaceButton", "frames 40");
				look = Look(session);
				Assert.Contains("cash 500, gems 8", look);
				Assert.Contains("cell 5: Bench (item 4) at 3,3 rotation 90, ready", look);
				Assert.DoesNotContain("editing", look);

				// The Tree comes from storage, so cash and gems stay the same and storage drops
				// from 2x to 1x Tree.
				session.Run("click Category1", "click Item3");
				Assert.Contains("editing: cell 6 (new) at 2,3 rotation 90, placement valid", Look(session));
				session.Run("drag " + Slot(2, 3) + " " + Slot(5, 0), "click PlaceButton");
				look = Look(session);
				Assert.Contains("cell 6: Tree (item 3) at 5,0 rotation 90, ready", look);
				Assert.Contains("storage: 1x Tree, 1x Fence", look);
				Assert.Contains("cash 500, gems 8", look);

				// Dragging the House onto 3,1 overlaps cell 2, the Tree at 4,1. Its whole 2x2
				// footprint turns red, and PlaceButton leaves it at 1,1.
				session.Run("drag " + Slot(1, 1) + " " + Slot(3, 1));
				look = Look(session);
				Assert.Contains("editing: cell 1 at 3,1 rotation 0, placement invalid", look);
				Assert.Contains("grid highlight: 3,1 red, 3,2 red, 4,1 red, 4,2 red", look);
				session.Run("click PlaceButton");
				look = Look(session);
				Assert.Contains("cell 1: House (item 1) at 1,1 rotation 0, ready", look);
				Assert.DoesNotContain("grid highlight", look);

				session.Run("frames 60");
				string restart = session.Relaunch("--scene CellBoard", "frames 200", "look");
				Assert.Contains("cell 5: Bench (item 4) at 3,3 rotation 90, ready", restart);
				Assert.Contains("cell 6: Tree (item 3) at 5,0 rotation 90, ready", restart);
				Assert.Contains("cell 1: House (item 1) at 1,1 rotation 0, ready", restart);
				Assert.Contains("storage: 1x Tree, 1x Fence", restart);
			}
		}

		[Fact]
		public void ACellPlacedWhileItTurnsTakesItsTargetAngle()
		{
			using (Session session = Start())
			{
				// Place follows Rotate with no frames in between, while the cell is still turning.
				// Both the shown cell and the server's message must still carry rotation 90.
				session.Run("click Category1", "click Item40", "click RotateButton", "click PlaceButton");
				Assert.Contains("cell 5: Statue (item 40) at 3,0 rotation 90, ready", Look(session));
				Assert.True(session.RunUntil(() => session.Log.Contains("AddCellChangeEventMessage: cell 5 (item 40) at 0,360 rotation 90")), session.Log);
			}
		}

		[Fact]
		public void TheBuildMenuShowsTheStorageAfterEachChange()
		{
			using (Session session = Start())
			{
				// The market row shows the lower stock right after placing a stored Tree, with no
				// extra frames.
				session.Run("click Category1", "click Item3", "click PlaceButton");
				string look = Look(session);
				Assert.Contains("cell 5: Tree (item 3)", look);
				Assert.Contains("market Item3: Tree, 20 cash, 1 in storage", look);
			}
		}
	
		[Fact]
		public void SellsStoresAndDiscardsWithinTheStorageCapacity()
		{
			using (Session session = Start())
			{
				// Type 2 starts at 2 of its 3 slots.
				Assert.Contains("storage: 2x Tree, 1x Fence (type 1 0 of 3, type 2 2 of 3)", Look(session));
				// Selling the House adds 50 cash, 500 to 550.
				session.Run("drag " + Slot(1, 1) + " " + Slot(2, 1), "click SellButton");
				string look = Look(session);
				Assert.Contains("cash 550, gems 10", look);
				Assert.DoesNotContain("cell 1:", look);
				Assert.DoesNotContain("grid highlight", look);

				// A Bench is bought, gems 10 to 8, so it can be stored later. Storing the Tree
				// then fills type 2 to 3 of 3.
				session.Run("click Category1", "click Item4", "drag " + Slot(3, 0) + " " + Slot(3, 3), "click PlaceButton");
				session.Run("drag " + Slot(4, 1) + " " + Slot(4, 0), "click StoreButton");
				look = Look(session);
				Assert.DoesNotContain("cell 2:", look);
				Assert.Contains("storage: 3x Tree, 1x Fence (type 1 0 of 3, type 2 3 of 3)", look);

				// With type 2 full, storing the Bench is refused and the editor stays open on it.
				session.Run("drag " + Slot(3, 3) + " " + Slot(3, 4), "click StoreButton");
				look = Look(session);
				Assert.Contains("editing: cell 5 at 3,4", look);
				Assert.Contains("storage: 3x Tree, 1x Fence", look);

				// Discard3 removes one Tree, 3x to 2x, which frees a slot so the Bench can be
				// stored.
				session.Run("click Discard3", "click StoreButton");
				look = Look(session);
				Assert.DoesNotContain("cell 5:", look);
				Assert.Contains("storage: 2x Tree, 1x Bench, 1x Fence (type 1 0 of 3, type 2 3 of 3)", look);

				session.Run("frames 60");
				string restart = session.Relaunch("--scene CellBoard", "frames 200", "look");
				Assert.Contains("cash 550, gems 8", restart);
				Assert.Contains("storage: 2x Tree, 1x Bench, 1x Fence", restart);
				Assert.DoesNotContain("cell 1:", restart);
				Assert.DoesNotContain("cell 2:", restart);
			}
		}
	
		[Fact]
		public void ANewBuildingIsBuiltByItsTimerOrSpedUp()
		{
			using (Session session = Start())
			{
				// The Shop costs 150 cash, 500 to 350, and builds for 60 s. The pattern allows 50
				// to 60 s because frames have already run.
				session.Run("click Category0", "click Item5", "click PlaceButton", "frames 10");
				string look = Look(session);
				Assert.Contains("cash 350, gems 10", look);
				Assert.Matches("cell 5: Shop \\(item 5\\) at 0,0 rotation 0, building (5[0-9]|60) s", look);
				// After 20 s the timer shows 30 to 40 s left, and the speed-up offer is 2 gems.
				session.Run("touch " + Slot(0, 0), "wait 20", "frames 1");
				look = Look(session);
				Assert.True(Regex.IsMatch(look, "Timer: Shop: (3[0-9]|40) s left"), look);
				Assert.Contains("Cost: Speed up for 2 gems", look);
				session.Run("click SpeedUpButton", "frames 10");
				look = Look(session);
				Assert.Contains("cash 350, gems 8", look);
				Assert.Contains("cell 5: Shop (item 5) at 0,0 rotation 0, ready", look);
				Assert.DoesNotContain("view SpeedUpMenu", look);

				session.Run("click Category0", "click Item5");
				Assert.Contains("editing: cell 6 (new) at 0,2 rotation 0, placement valid", Look(session));
				// A second Shop, 350 to 200 cash, is left to its timer: 30 s in it shows 20 to 30
				// s, and 31 more finish it.
				session.Run("click PlaceButton", "wait 30");
				Assert.Matches("cell 6: Shop \\(item 5\\) at 0,2 rotation 0, building (2[0-9]|30) s", Look(session));
				session.Run("wait 31", "frames 5");
				Assert.Contains("cell 6: Shop (item 5) at 0,2 rotation 0, ready", Look(session));

				session.Run("frames 60");
				// The restart runs another 61 s before looking; cash 200 and both finished Shops
				// must survive.
				string restart = session.Relaunch("--scene CellBoard", "frames 200", "wait 61", "frames 5", "look");
				Assert.Contains("cash 200, gems 8", restart);
				Assert.Contains("cell 5: Shop (item 5) at 0,0 rotation 0, ready", restart);
				Assert.True(restart.Contains("cell 6: Shop (item 5) at 0,2 rotation 0, ready"), restart);
			}
		}

		[Fact]
		public void UpgradesAnItemWithItsPartsBought()
		{
			using (Session session = Start())
			{
				// A short drag on the House selects it and shows its upgrade.
				session.Run("drag 178 284 190 284");
				Assert.Contains("Upgrade: Upgrade to Big House: 200 cash, 2x Brick (0 in storage), buy all for 2 gems", Look(session));
				// Buying both missing Bricks costs 2 gems, 10 to 8.
				session.Run("click BuyAllButton");
				string look = Look(session);
				Assert.Contains("Upgrade: Upgrade to Big House: 200 cash, 2x Brick (2 in storage)", look);
				Assert.Contains("cash 500, gems 8", look);
				// Upgrading costs 200 cash, 500 to 300, spends the Bricks and rebuilds the cell
				// for 30 s.
				session.Run("click UpgradeButton", "frames 5");
				look = Look(session);
				Assert.Contains("cash 300, gems 8", look);
				Assert.Matches("cell 1: Big House \\(item 2\\) at 1,1 rotation 0, building (2[0-9]|30) s", look);
				Assert.Contains("storage: 2x Tree, 1x Fence (", look);
				session.Run("wait 31", "frames 3", "drag 178 284 190 284");
				look = Look(session);
				Assert.True(look.Contains("cell 1: Big House (item 2) at 1,1 rotation 0, ready"), look);
				// The next upgrade needs level 5, so no Upgrade button is offered.
				Assert.Contains("Upgrade: Upgrade to Mansion: 400 cash, unlocks at level 5", look);
				Assert.DoesNotContain("[UpgradeButton]", look);

				session.Run("frames 60");
				string restart = session.Relaunch("--scene CellBoard", "frames 200", "look");
				Assert.Contains("cash 300, gems 8", restart);
				Assert.Contains("cell 1: Big House (item 2) at 1,1", restart);
			}
		}

		[Fact]
		public void TheMarketListsItsCategoriesBaseItemsAndUpgradeChains()
		{
			using (Session session = Start())
			{
				string look = Look(session);
				Assert.Contains("[Category0] [Category1] [Category2]", look);
				session.Run("click Category0");
				look = Look(session);
				Assert.Contains("market Item1: House, 100 cash, upgrades to Big House, Mansion", look);
				Assert.Contains("market Item5: Shop, 150 cash", look);
				// Item2, the Big House, is not a base item; it appears only in the House's upgrade
				// chain.
				Assert.DoesNotContain("market Item2", look);
				session.Run("click Category2");
				look = Look(session);
				Assert.Contains("market Item10: Shed, 50 cash", look);
				Assert.DoesNotContain("market Item1:", look);
				// Tapping a locked item does not start editing.
				session.Run("click Category1", "click Item7");
				look = Look(session);
				Assert.Contains("market Item7: Fountain, 60 cash, locked", look);
				Assert.DoesNotContain("editing", look);
			}
		}

		[Fact]
		public void TheServerRefusesAPurchaseTheUserCannotAffordAndSendsTheBoardBack()
		{
			using (Session session = Start())
			{
				// Only the server's user drops to 1 gem. The client still shows 10 and places the
				// 2-gem Bench at once.
				session.Server.User.UserInfo.favorAmount = 1;
				session.Run("click Category1", "click Item4", "drag " + Slot(3, 0) + " " + Slot(3, 3), "click PlaceButton");
				Assert.Contains("cell 5: Bench (item 4) at 3,3", Look(session));
				// Once the server refuses, the board it sends back removes cell 5 and shows 1 gem,
				// with the House untouched.
				Assert.True(session.RunUntil(() => session.Log.Contains("AddCellChangeEventMessage: refused: costs 2 gems, the user has 1")), session.Log);
				session.Run("frames 30");
				string look = Look(session);
				Assert.DoesNotContain("cell 5:", look);
				Assert.Contains("cash 500, gems 1", look);
				Assert.Contains("cell 1: House (item 1) at 1,1 rotation 0, ready", look);
			}
		}
	}
}
