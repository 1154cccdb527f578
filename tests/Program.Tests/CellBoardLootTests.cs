/*
 * Tests the loot a sold item drops: the doobers shown on the board, the cash and storage they add
 * when tapped, and that the server counts them only once. The last test runs no game at all. It
 * serializes a loot pool with protobuf-net and reads it back through the default runtime model,
 * checking that the nested rewards survive.
 */
using System.IO;
using Belsavel.Core.Initialization;
using Belsavel.Loot;
using ProtoBuf.Meta;
using Xunit;

namespace Program.Tests
{
	public class CellBoardLootTests
	{
		[Fact]
		public void SellingATreeDropsItsLoot()
		{
			using (Session session = CellBoardTests.Start())
			{
				string look = CellBoardTests.Look(session);
				Assert.Contains("cash 500, gems 10", look);
				Assert.Contains("cell 2: Tree (item 3) at 4,1", look);
				// Selling the Tree at 4,1 adds 10 cash at once, 500 to 510. It drops a Bench and 5
				// Coins at 4,0, whose screen point by Slot is 415 142.
				session.Run("drag " + CellBoardTests.Slot(4, 1) + " " + CellBoardTests.Slot(4, 0), "click SellButton", "frames 3");
				Assert.Contains("InteractiveRewardManager: Bench: 1 at (4.0, 0.0, 0.0)", session.Log);
				Assert.Contains("InteractiveRewardManager: Coins: 5 at (4.0, 0.0, 0.0)", session.Log);
				look = CellBoardTests.Look(session);
				Assert.DoesNotContain("cell 2:", look);
				Assert.Contains("cash 510, gems 10", look);
				Assert.Contains("doober: Bench: 1 at 4,0, touch 415 142, shown", look);
				Assert.Contains("doober: Coins: 5 at 4,0, touch 415 142, shown, highlighted", look);
				// After the 40 s wait each tap collects one doober: the Coins raise cash to 515
				// and the Bench goes to storage. The server's log entry lists both drops.
				session.Run("wait 40", "touch 415 142", "frames 3", "touch 415 142", "frames 3");
				Assert.Contains("SellCellChangeEventMessage: sold cell 2 (item 3), cash 510; drop 2 gives 1 of item 4; drop 1 gives 5 of item 90", session.Log);
				look = CellBoardTests.Look(session);
				Assert.DoesNotContain("doober:", look);
				Assert.Contains("cash 515, gems 10", look);
				Assert.Contains("storage: 2x Tree, 1x Bench, 1x Fence", look);

				string restart = session.Relaunch("--scene CellBoard", "frames 200", "look");
				Assert.Contains("cash 515, gems 10", restart);
				Assert.Contains("storage: 2x Tree, 1x Bench, 1x Fence", restart);
			}
		}

		// The server's answer to a purchase made before the doobers are tapped does not already hold their loot.
		[Fact]
		public void ABuyBeforeTheDooberTapsCountsTheLootOnce()
		{
			using (Session session = CellBoardTests.Start())
			{
				// The sale gives 510, then buying item 40 costs 30, leaving 480 before any doober
				// is tapped.
				session.Run("drag " + CellBoardTests.Slot(4, 1) + " " + CellBoardTests.Slot(4, 0), "click SellButton", "wait 40");
				session.Run("click Category1", "click Item40", "click PlaceButton", "wait 40");
				Assert.Contains("cash 480, gems 10", CellBoardTests.Look(session));
				// The taps add only the 5 coins once: client and server both end at 485, not 490.
				session.Run("touch 415 142", "frames 3", "touch 415 142", "frames 3");
				Assert.Contains("cash 485, gems 10", CellBoardTests.Look(session));
				Assert.Equal(485, session.Server.User.UserInfo.cash);
			}
		}

		// A drop's reward is a dynamic value inside the pool's dynamic drops: the client's model reads back what it writes.
		[Fact]
		public void ALootPoolRoundTripsWithItsNestedRewards()
		{
			// Runs SharedInit's static constructor first, so whatever it sets up is in place
			// before Serialize.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(SharedInit).TypeHandle);
			LootPoolMessage pool = new LootPoolMessage { dropKey = "p", lootDrops = new object[]
			{
				new BaseLootDropMessage { id = 1, weight = 1, reward = new LootDropItemRewardMessage { itemId = 90, itemQuantity = 5 } },
				new BaseLootDropMessage { id = 2, weight = 1, reward = new LootDropKeyRewardMessage { dropKey = "q" } }
			} };
			using (MemoryStream stream = new MemoryStream(pool.Serialize()))
			{
				// Reads the bytes back through the default model with no existing instance to
				// merge into.
				LootPoolMessage read = (LootPoolMessage)RuntimeTypeModel.Default.Deserialize(stream, null, typeof(LootPoolMessage));
				Assert.Equal(5, ((LootDropItemRewardMessage)((BaseLootDropMessage)read.lootDrops[0]).reward).itemQuantity);
				Assert.Equal("q", ((LootDropKeyRewardMessage)((BaseLootDropMessage)read.lootDrops[1]).reward).dropKey);
			}
		}
	}
}
