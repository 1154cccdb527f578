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
			session.Run("click Category0", "click Item20", "click PlaceButton", "frames 5", "touch " + CellBoardTests.Slot(0, 0), "frames 3");
			return session;
		}

		[Fact]
		public void ScheduledGrantsReachStorage()
		{
			using (Session session = new Session())
			{
				session.Server.AddCellBoard();
				session.Server.AddCellBoardGrants();
				session.Launch(scene: Scenes.CellBoardScene);
				Assert.True(session.RunUntil(() => Object.FindObjectsOfType<Cell>().Any(c => c.item.LoadedItem != null)), session.Log);
				session.Run("frames 60");
				Assert.Contains("storage: 2x Tree, 1x Bench, 2x Fence", CellBoardTests.Look(session));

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
				session.Run("click Craft1", "frames 3");
				look = CellBoardTests.Look(session);
				Assert.Contains("cash 410, gems 10", look);
				Assert.Contains("storage: 1x Tree, 1x Fence", look);
				Assert.Contains("craft cell 5: crafting Bread, 60 s left", look);
				Assert.Contains("craft menu of cell 5 SpeedUpButton: Speed up: 3 gems", look);
				session.Run("wait 10", "click SpeedUpButton", "frames 3");
				look = CellBoardTests.Look(session);
				Assert.Contains("cash 410, gems 7", look);
				Assert.Contains("craft cell 5: ready to harvest", look);
				session.Run("click HarvestButton", "frames 3");
				look = CellBoardTests.Look(session);
				Assert.Contains("craft cell 5: ready to collect Bread", look);
				Assert.Contains("craft menu of cell 5 CollectButton: Collect Bread", look);
				session.Run("click CollectButton", "frames 3");
				look = CellBoardTests.Look(session);
				Assert.Contains("craft cell 5: idle", look);
				Assert.Contains("storage: 1x Tree, 1x Bread, 1x Fence", look);

				session.Run("click Craft1", "frames 60");
				string restart = session.Relaunch("--scene CellBoard", "frames 200", "look");
				Assert.Contains("cash 400, gems 7", restart);
				Assert.Contains("storage: 1x Bread, 1x Fence", restart);
				Assert.Contains("craft cell 5: crafting Bread", restart);
			}
		}
	}
}
