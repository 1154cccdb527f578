/*
 * Drives the city-builder through Session scripts of clicks, taps, waits and frame steps, then
 * checks the text that Look returns for orders and crafting. Every test here builds on
 * CellBoardTests.Start, whose board holds cash 500, gems 10 and 2x Tree, 1x Fence. The craft tests
 * first buy a bakery, which leaves cash at 420. Tests ending in Relaunch run 60 more frames,
 * restart the game and read the board again, so they check what survives the restart rather than
 * only what the client showed.
 */
using System.Linq;
using Belsavel.CellBoard;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class CellBoardCraftTests
	{
		// The started game with a bakery bought from the build menu at 0,0 and its craft menu opened by a tap.
		private static Session StartWithBakery()
		{
			Session session = CellBoardTests.Start();
			// The bakery costs 80 cash, 500 down to 420, and becomes cell 5. Slot(0,0) is "36
			// 142", and the tap there opens the bakery's craft menu.
			session.Run("click Category0", "click Item50", "click PlaceButton", "frames 5", "touch " + CellBoardTests.Slot(0, 0), "frames 3");
			return session;
		}

		[Fact]
		public void DeliversCompletesSpeedsUpAndBuysTheMissingItems()
		{
			using (Session session = CellBoardTests.Start())
			{
				string look = CellBoardTests.Look(session);
				Assert.Contains("order board Ordero1: Tree order: needs 1x Tree, gives 50x Coins, to deliver", look);
				Assert.Contains("order board BuyMissingo2: Buy the missing items: 1 gems", look);
				// Delivering takes a Tree from storage, 2x down to 1x, but the order only finishes
				// after its 30 s timer has run.
				session.Run("click Delivero1", "frames 3");
				look = CellBoardTests.Look(session);
				Assert.Contains("storage: 1x Tree, 1x Fence", look);
				Assert.Contains("order board Ordero1: Tree order: needs 1x Tree, gives 50x Coins, delivered, done in 30 s", look);
				// Completing before the 30 s have passed is refused, so the Complete button is
				// still listed.
				session.Run("click Completeo1", "frames 3");
				Assert.Contains("order board Completeo1", CellBoardTests.Look(session));
				session.Run("wait 30", "click Completeo1", "frames 3");
				look = CellBoardTests.Look(session);
				// The 50-coin reward is added, 500 becoming 550, while gems stay at 10. Order 1
				// disappears and order 3 starts its 120 s cooldown.
				Assert.Contains("cash 550, gems 10", look);
				Assert.DoesNotContain("Ordero1", look);
				Assert.Contains("order board Ordero3: Bench order: needs 1x Bench, gives 80x Coins, 1x Tree, cooling down 120 s", look);
				Assert.Contains("order board SpeedUpo3: Speed up: 4 gems", look);
				// Skipping the cooldown costs 4 gems, 10 down to 6. Buying the missing Bench then
				// costs 2 more, leaving 4 gems and cash untouched at 550.
				session.Run("click SpeedUpo3", "frames 3");
				look = CellBoardTests.Look(session);
				Assert.Contains("cash 550, gems 6", look);
				Assert.Contains("order board BuyMissingo3: Buy the missing items: 2 gems", look);
				session.Run("click BuyMissingo3", "frames 3", "click Delivero3", "frames 3");
				look = CellBoardTests.Look(session);
				Assert.Contains("cash 550, gems 4", look);
				Assert.Contains("order board Ordero3: Bench order: needs 1x Bench, gives 80x Coins, 1x Tree, delivered, done in 60 s", look);

				// After 60 more frames the game restarts. The restarted board must keep the spent
				// gems, the storage, the delivered order 3 and no trace of order 1.
				session.Run("frames 60");
				string restart = session.Relaunch("--scene CellBoard", "frames 200", "look");
				Assert.Contains("cash 550, gems 4", restart);
				Assert.Contains("storage: 1x Tree, 1x Fence", restart);
				Assert.Contains("order board Ordero3: Bench order: needs 1x Bench, gives 80x Coins, 1x Tree, delivered", restart);
				Assert.DoesNotContain("Ordero1", restart);
			}
		}

		[Fact]
		public void ACraftAboveTheUsersLevelIsNotStarted()
		{
			using (Session session = StartWithBakery())
			{
				// Craft2 is refused: the cell stays idle and cash stays at 420.
				session.Run("click Craft2", "frames 3");
				string look = CellBoardTests.Look(session);
				Assert.Contains("craft cell 5: idle", look);
				Assert.Contains("cash 420, gems 10", look);
			}
		}

		[Fact]
		public void ACraftIsReadyToHarvestOnceItsTimeHasPassed()
		{
			using (Session session = StartWithBakery())
			{
				// Bread takes 60 s, so after 50 s it is still crafting with no Harvest button; the
				// 11 further seconds take it past its end.
				session.Run("click Craft1", "wait 50", "frames 3");
				Assert.Contains("craft cell 5: crafting Bread", CellBoardTests.Look(session));
				Assert.DoesNotContain("HarvestButton", CellBoardTests.Look(session));
				session.Run("wait 11", "frames 3");
				Assert.Contains("craft menu of cell 5 HarvestButton: Harvest", CellBoardTests.Look(session));
			}
		}

		[Fact]
		public void ScheduledGrantsReachStorage()
		{
			using (Session session = new Session())
			{
				session.Server.AddCellBoard();
				// The grants are added to the server before launch. They take storage from 2x
				// Tree, 1x Fence to 2x Tree, 1x Bench, 2x Fence.
				session.Server.AddCellBoardGrants();
				session.Launch(scene: Scenes.CellBoardScene);
				Assert.True(session.RunUntil(() => Object.FindObjectsOfType<Cell>().Any(c => c.item.LoadedItem != null)), session.Log);
				session.Run("frames 60");
				Assert.Contains("storage: 2x Tree, 1x Bench, 2x Fence", CellBoardTests.Look(session));

				// Storage is unchanged after the restart, so the grants are not given twice. The
				// log spans both runs and names grants of items 4 and 201 but none of item 5.
				string restart = session.Relaunch("--scene CellBoard", "frames 200", "look");
				Assert.Contains("granted 1 of item 4 (level threshold 1), 1 in storage", session.Log);
				Assert.Contains("granted 1 of item 201 (level threshold 1), 2 in storage", session.Log);
				Assert.DoesNotContain("item 5 (level", session.Log);
				Assert.Contains("storage: 2x Tree, 1x Bench, 2x Fence", restart);
			}
		}

		[Fact]
		public void CraftsSpeedsUpHarvestsAndCollects()
		{
			using (Session session = StartWithBakery())
			{
				string look = CellBoardTests.Look(session);
				Assert.Contains("cash 420, gems 10", look);
				Assert.Contains("craft cell 5: idle", look);
				Assert.Contains("craft menu of cell 5 Craft1: Bread: 10 cash, 1x Tree, 60 s", look);
				// Bread costs 10 cash and one Tree: cash goes from 420 to 410 and storage drops to
				// 1x Tree.
				session.Run("click Craft1", "frames 3");
				look = CellBoardTests.Look(session);
				Assert.Contains("cash 410, gems 10", look);
				Assert.Contains("storage: 1x Tree, 1x Fence", look);
				Assert.Contains("craft cell 5: crafting Bread, 60 s left", look);
				Assert.Contains("craft menu of cell 5 SpeedUpButton: Speed up: 3 gems", look);
				// Ten seconds into the 60 s craft, the speed-up costs 3 gems, taking gems from 10
				// to 7. The craft is then ready to harvest at once.
				session.Run("wait 10", "click SpeedUpButton", "frames 3");
				look = CellBoardTests.Look(session);
				Assert.Contains("cash 410, gems 7", look);
				Assert.Contains("craft cell 5: ready to harvest", look);
				Assert.Contains("CTA over cell 5: cta_harvest", look);
				// Harvesting and collecting are two steps, each with its own button and its own
				// call-to-action over cell 5. Collecting moves the Bread into storage and clears
				// the call-to-action.
				session.Run("click HarvestButton", "frames 3");
				look = CellBoardTests.Look(session);
				Assert.Contains("craft cell 5: ready to collect Bread", look);
				Assert.Contains("craft menu of cell 5 CollectButton: Collect Bread", look);
				Assert.Contains("CTA over cell 5: cta_collect", look);
				session.Run("click CollectButton", "frames 3");
				look = CellBoardTests.Look(session);
				Assert.Contains("craft cell 5: idle", look);
				Assert.Contains("storage: 1x Tree, 1x Bread, 1x Fence", look);
				Assert.DoesNotContain("CTA over", look);

				// A second Bread is started right away, taking cash from 410 to 400 and spending
				// the last Tree. The restart must still show it crafting.
				session.Run("click Craft1", "frames 60");
				string restart = session.Relaunch("--scene CellBoard", "frames 200", "look");
				Assert.Contains("cash 400, gems 7", restart);
				Assert.Contains("storage: 1x Bread, 1x Fence", restart);
				Assert.Contains("craft cell 5: crafting Bread", restart);
			}
		}
	}
}
