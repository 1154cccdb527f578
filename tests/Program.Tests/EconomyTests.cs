/*
 * Covers gem purchases, item buys, energy and boosts by comparing the client's counters with the
 * server's copy of the user. OnTheMap writes level progress, energy, an energy checkpoint and gems
 * into the server's user before Launch. It then waits until the app is in the Map state and no
 * view is presenting, other than a PreAuthorizationDialog. InLevelOne launches a new user and
 * waits until level 1 is settled. The client changes its gems at once, while change events reach
 * the server later. Several tests therefore run "wait 25" before they read the server log or the
 * server's user.
 */
using System.Linq;
using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Energy;
using Belsavel.Game;
using Belsavel.Game.Boosts;
using Belsavel.Levels;
using Belsavel.Puzzle;
using Belsavel.Shop;
using Belsavel.UI;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class EconomyTests
	{
		[Fact]
		public void TheShopListsTheGemPacksAndAnUnpaidPurchaseAddsNoGems()
		{
			using (Session session = OnTheMap())
			{
				session.Run("click CurrencyButton", "frames 30");
				string shop = Look();
				// Pack names, prices and a gem amount must all be on the shop view.
				foreach (string shown in new[] { "Handful of Gems", "$0.99", "Chest of Gems", "$9.99", "600" })
				{
					Assert.Contains(shown, shop);
				}
				// Without TestApproveNextPurchase the store does not approve the purchase, so the
				// buy fails.
				session.Run("click BuyButton", "frames 30");
				Assert.Contains("The purchase did not go through. No gems were added.", Look());
				session.Run("click PositiveButton", "frames 30");
				Assert.DoesNotContain("CurrencyShopDialog", Look());
				// Gems stay at the seeded 10, and no transaction is sent on to the server.
				Assert.Equal(10, UserInfo.Instance.FavorAmount);
				Assert.DoesNotContain("processProtobufAndroidMarketTransactions", session.Log);
			}
		}

		[Fact]
		public void AnApprovedPurchaseIsVerifiedByTheServerAndCreditedOnce()
		{
			using (Session session = OnTheMap())
			{
				// The purchase is captured from the event so that the test can send it again
				// later.
				GooglePurchase purchase = null;
				System.Action<GooglePurchase> bought = p => purchase = p;
				GoogleIABManager.purchaseSucceededEvent += bought;
				GoogleIAB.TestApproveNextPurchase();
				session.Run("click CurrencyButton", "frames 30", "click BuyButton", "frames 30");
				// The handler is removed right away so that the static event keeps no reference to
				// this test.
				GoogleIABManager.purchaseSucceededEvent -= bought;
				Assert.Contains("purchase of gems_pack_1: verified, gems 60", session.Log);
				Assert.Contains("Gems purchased!", Look());
				// The approved pack adds 50: the seeded 10 becomes 60.
				Assert.Equal(60, UserInfo.Instance.FavorAmount);
				session.Run("click OkButton", "frames 30");
				Assert.DoesNotContain("CurrencyShopDialog", Look());

				// Sends the same transaction straight to the server again. Its orderId is already
				// recorded, so the server's gems stay at 60.
				StormAPI.Instance.PerformRequest(new GooglePlayTransactionMessage(purchase));
				session.Run("frames 10");
				Assert.Contains("purchase of gems_pack_1: Order " + purchase.orderId + " was already credited", session.Log);
				Assert.Equal(60, session.Server.User.UserInfo.favorAmount);
			}
		}

		[Fact]
		public void AnItemIsBoughtWithEnoughGemsElseTheShopOpens()
		{
			using (Session session = OnTheMap(energy: 1))
			{
				session.Run("click EnergyButton", "frames 30");
				Assert.Contains("view EnergyAskFriendDialog", Look());
				// The refill costs 5 gems: 10 goes to 5, and energy goes from 1 to 5.
				session.Run("click RefillButton", "frames 30");
				Assert.Equal(5, UserInfo.Instance.FavorAmount);
				Assert.Equal(5, EnergyManager.Instance.Energy());
				Assert.Contains("Energy refilled!", Look());
				session.Run("click OkButton", "wait 25");
				Assert.Contains("AppBuyItemChangeEventMessage: 1 Energy Refill for 5 gems, gems 5, energy 5", session.Log);

				// Drops energy to 4 so that the energy dialog can offer infinite energy again.
				EnergyManager.Instance.AddToEnergy(-1, false);
				session.Run("wait 1", "click EnergyButton", "frames 30", "click InfiniteEnergyButton", "frames 30");
				// Infinite energy costs more than the 5 gems left, so the currency shop opens, and
				// no gems or energy change.
				Assert.Contains("view CurrencyShopDialog", Look());
				Assert.Equal(5, UserInfo.Instance.FavorAmount);
				Assert.False(EnergyManager.Instance.IsInfiniteEnergyActive());
			}
		}

		[Fact]
		public void TheServerRefusesABuyTheUsersGemsDoNotCoverAndTheClientTakesItsGems()
		{
			using (Session session = OnTheMap())
			{
				// Only the server's gems drop to 2; the client still shows 10.
				session.Server.User.UserInfo.favorAmount = 2;
				ItemManager.BuyItem(2, 1);
				// Item 2 costs 3 gems. The client charges at once (10 to 7) and takes the server's
				// 2 after the refusal.
				Assert.Equal(7, UserInfo.Instance.FavorAmount);
				session.Run("wait 25");
				Assert.Contains("AppBuyItemChangeEventMessage: refused: 1 Color Bomb cost 3 gems, the user has 2", session.Log);
				Assert.Equal(2, UserInfo.Instance.FavorAmount);
				Assert.Empty(session.Server.User.AppUserInfo.puzzleUserInfo.inventory.data);
			}
		}

		[Fact]
		public void EnergyComesBackOneUnitAPeriodUpToTheMaximum()
		{
			using (Session session = OnTheMap(energy: 2))
			{
				Assert.Equal(2, EnergyManager.Instance.Energy());
				// After 1810 seconds exactly one unit has come back.
				session.Run("wait 1810");
				Assert.Equal(3, EnergyManager.Instance.Energy());
				session.Run("wait 7200");
				// Another 7200 seconds would give more than enough units, but energy stops at 5.
				Assert.Equal(5, EnergyManager.Instance.Energy());
			}
		}

		[Fact]
		public void WithoutEnergyALevelDoesNotStartAndTheEnergyStoreOpens()
		{
			using (Session session = OnTheMap(energy: 0))
			{
				// AllowButton closes the PreAuthorizationDialog that OnTheMap may leave open. The
				// touch opens level 3, and Play with 0 energy shows the out-of-energy dialog.
				session.Run("click AllowButton", "frames 30", "touch 201 568", "frames 30", "click PlayButton", "frames 30");
				Assert.Contains("view OutOfEnergyDialog", Look());
				session.Run("click RefillButton", "frames 60");
				Assert.True(session.RunUntil(() => ApplicationController.Instance.IsCurrentState("Game")), session.Log);
				session.Run("wait 25");
				// The refill gives 5, and starting the level takes one, which leaves 4.
				Assert.Contains("StartLevelChangeEventMessage: level 3, energy 4", session.Log);
			}
		}

		[Fact]
		public void InfiniteEnergyLastsItsTimeThenEnds()
		{
			using (Session session = OnTheMap(energy: 1, gems: 30))
			{
				// With 30 gems seeded, infinite energy costs 20, leaving 10.
				session.Run("click EnergyButton", "frames 30", "click InfiniteEnergyButton", "frames 30");
				Assert.True(EnergyManager.Instance.IsInfiniteEnergyActive());
				Assert.Equal(10, UserInfo.Instance.FavorAmount);
				session.Run("click OkButton", "wait 3500");
				// At 3500 of its 3600 seconds it is still active; 200 seconds more take it past
				// the end.
				Assert.True(EnergyManager.Instance.IsInfiniteEnergyActive());
				Assert.Contains("InfiniteEnergyChangeEventMessage: infinite energy 3600 s", session.Log);
				session.Run("wait 200");
				Assert.False(EnergyManager.Instance.IsInfiniteEnergyActive());
				// When infinite energy ends, energy is at 5.
				Assert.Equal(5, EnergyManager.Instance.Energy());
				session.Run("wait 25");
				Assert.Contains("InfiniteEnergyChangeEventMessage: infinite energy 0 s from 0, energy 5", session.Log);
			}
		}

		[Fact]
		public void BoostsAreBoughtBeforeAndDuringALevelAndTheTypeDestroyerClearsAColour()
		{
			using (Session session = OnTheMap())
			{
				// The touch opens the level dialog with its pre-game boost view.
				session.Run("touch 201 568", "frames 30");
				string start = Look();
				session.Run("click PuzzleBoostView(Clone)", "frames 30");
				Assert.True(Look().Contains("view BoostPreGamePurchaseView"), start + Look() + session.Log);
				session.Run("click PurchaseButton", "frames 30");
				Assert.DoesNotContain("view BoostPreGamePurchaseView", Look());
				IBoost boost = BoostController.Instance.GetBoostForItemId(2);
				Assert.Equal(1, BoostController.Instance.QuantityOfBoost(boost));
				// The boost is item 2 and costs 3 gems: 10 goes to 7.
				Assert.Equal(7, UserInfo.Instance.FavorAmount);
				session.Run("click PlayButton");
				Assert.True(session.RunUntil(Settled), Look());

				// Clicking the owned boost inside the level gets it ready for a target.
				session.Run("click PuzzleRootView/Boosts/PuzzleBoostView(Clone)", "frames 10");
				UseTypeDestroyer(session);
				Assert.Equal(0, BoostController.Instance.QuantityOfBoost(boost));

				// With no boost left, the same click opens the in-game purchase, which charges
				// another 3: 7 goes to 4.
				session.Run("click PuzzleRootView/Boosts/PuzzleBoostView(Clone)", "frames 30");
				Assert.Contains("view BoostInGamePurchaseView", Look());
				session.Run("click PurchaseButton", "frames 30");
				Assert.Equal(4, UserInfo.Instance.FavorAmount);
				UseTypeDestroyer(session);
				Assert.Equal(0, BoostController.Instance.QuantityOfBoost(boost));
				session.Run("wait 25");
				// The server must have seen exactly two buys and two uses.
				Assert.Equal(2, session.Server.User.EventLog.Count(e => e.Contains("AppBuyItemChangeEventMessage: 1 Color Bomb for 3 gems")));
				Assert.Equal(2, session.Server.User.EventLog.Count(e => e.Contains("AppUseItemChangeEventMessage: 1 Color Bomb, 0 left")));
				Assert.Equal(4, session.Server.User.UserInfo.favorAmount);
			}
		}

		[Fact]
		public void OutOfMovesExtraMovesBoughtWithGemsLetPlayGoOnAndDecliningLoses()
		{
			using (Session session = InLevelOne())
			{
				// With no moves left, the level offers the upsell rather than losing at once.
				AppGameController.Instance.UseAllMoves();
				session.Run("frames 30");
				Assert.Contains("view LevelLoseUpsellDialog", Look());
				session.Run("click Moves/BoostButton", "wait 3");
				// Extra moves cost 9 gems: 10 goes to 1, and the level gets 5 moves.
				Assert.Equal(5, AppGameController.Instance.MovesLeft());
				Assert.Equal(1, UserInfo.Instance.FavorAmount);
				Assert.True(session.RunUntil(Settled), Look() + session.Log);

				AppGameController.Instance.UseAllMoves();
				session.Run("frames 30");
				Assert.Contains("view LevelLoseUpsellDialog", Look());
				// Declining the second upsell goes straight to the lose dialog.
				session.Run("click GiveUpButton", "wait 3");
				string look = Look();
				Assert.Contains("view LevelLoseDialog", look);
				Assert.DoesNotContain("view LevelLoseUpsellDialog", look);
				session.Run("wait 25");
				Assert.Contains("AppBuyItemChangeEventMessage: 1 Extra Moves for 9 gems, gems 1", session.Log);
				Assert.Contains("FinishLevelChangeEventMessage: level 1, score", session.Log);
			}
		}

		[Fact]
		public void AnImpossibleBoardLosesWithoutTheUpsell()
		{
			using (Session session = InLevelOne())
			{
				// An impossible board skips the upsell and loses directly.
				AppGameController.Instance.SetGameIsImpossible(true);
				session.Run("frames 30");
				string look = Look();
				Assert.Contains("view LevelLoseDialog", look);
				Assert.DoesNotContain("view LevelLoseUpsellDialog", look);
			}
		}

		// Touches a tile as the staged type destroyer's target: every tile of its colour goes.
		private static void UseTypeDestroyer(Session session)
		{
			AppPuzzleBoard board = (AppPuzzleBoard)GameObject.FindGameObjectWithTag("BoardController").GetComponent<AppBoardController>().Board;
			// Scans the 9x9 board row by row, with x = i % 9 and y = i / 9 (i = 10 gives 1,1), and
			// keeps the slots that hold coloured tiles.
			TileSlot[] slots = Enumerable.Range(0, 81).Select(i => board.SlotAtPosition<TileSlot>(i % 9, i / 9))
				.Where(slot => slot.HasTile() && slot.TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Colored).ToArray();
			TileSlot target = slots[0];
			// Each slot is paired with its current tile object so that a replaced tile can be
			// detected afterwards.
			var colour = slots.Where(slot => slot.TileObject.TileColor == target.TileObject.TileColor).Select(slot => new { slot, tile = slot.TileObject }).ToArray();
			Vector2 point = Player.Screen.SlotPoint(target.X, target.Y).Value;
			session.Run("touch " + point.x + " " + point.y);
			Assert.True(session.RunUntil(Settled), Look());
			// The colour must have had more than one tile, and every one of those slots must now
			// hold a different object.
			Assert.True(colour.Length > 1 && colour.All(c => c.slot.TileObject != c.tile), Look());
		}

		// The level waits for a touch: Idle after its first pass, with a move found.
		private static bool Settled()
		{
			GameObject game = GameObject.FindGameObjectWithTag("GameController");
			// The GameController can be missing or inactive between states, so it is checked
			// before GetComponent.
			AppGameController controller = game != null && game.activeInHierarchy ? game.GetComponent<AppGameController>() : null;
			return controller != null && controller.PuzzleGame != null && controller.IsPlaying() && controller.BoardIsIdle()
				&& GameObject.FindGameObjectWithTag("BoardController").GetComponent<AppBoardController>().levelState.suggestedMatch != null;
		}

		// A new user goes straight into level 1.
		private static Session InLevelOne()
		{
			Session session = new Session();
			session.Launch();
			Assert.True(session.InGame(), session.Log);
			// The session is returned only once the board is waiting for a move.
			Assert.True(session.RunUntil(Settled), session.Log);
			return session;
		}

		// Levels 1 and 2 won and 3 reached: the map with its HUD.
		private static Session OnTheMap(int energy = 5, int gems = 10)
		{
			Session session = new Session();
			// Levels 1 and 2 get 2000 points and 2 stars. Level 3 gets an empty progress entry, so
			// it is reached but not won.
			for (int levelId = 1; levelId <= 3; levelId++)
			{
				AppLevelProgressMessage progress = new AppLevelProgressMessage();
				progress.levelProgress = new LevelProgressMessage { highScore = levelId < 3 ? 2000 : 0, stars = levelId < 3 ? 2 : 0 };
				session.Server.User.AppUserInfo.levelProgress.data[levelId] = progress;
			}
			session.Server.User.UserInfo.energy = energy;
			// The checkpoint is set to the server's now, so energy refill is counted from this
			// launch.
			session.Server.User.UserInfo.energyLastCheckpoint = (int)session.Server.User.Now;
			session.Server.User.UserInfo.favorAmount = gems;
			session.Launch();
			Assert.True(session.InGame(), session.Log);
			// A PreAuthorizationDialog may stay open, so the wait does not require every
			// presentation to close.
			Assert.True(session.RunUntil(() => (!ViewPresentationManager.Instance.IsPresenting() || Look().Contains("view PreAuthorizationDialog")) && ApplicationController.Instance.IsCurrentState("Map")), session.Log);
			session.Run("frames 60");
			return session;
		}

		private static string Look()
		{
			// Strips carriage returns so that expectations written with \n match.
			return Player.Screen.Look().Replace("\r", "");
		}
	}
}
