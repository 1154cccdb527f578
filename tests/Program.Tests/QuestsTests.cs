/*
 * Checks the quest system from the server's data to the screen. It covers which quests become
 * active at a level, how tasks advance on events, what completion pays and takes, and how seen
 * flags and tutorial progress persist. AtLevel seeds the server before Launch, and WinLevel5 plays
 * level 5 from the map so quest dialogs show on the way back. Several tests Quit and Launch again
 * in one session, proving that state is kept by the server. TilesDestroyed is a hand-built event
 * broadcast through EventManager to advance quest 4's task without playing a level.
 */
using System.Collections.Generic;
using System.Linq;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Events;
using Belsavel.Game;
using Belsavel.Game.UI;
using Belsavel.Quests;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
	public class QuestsTests
	{
		// The server's user has played the levels below this one (one star each), so the game starts on the map at this level.
		private static void AtLevel(Session session, int level)
		{
			// Every level up to and including this one gets an entry. With level 5, entries 1 to 4
			// have one star and 1500 points, and entry 5 has zeros.
			for (int id = 1; id <= level; id++)
			{
				AppLevelProgressMessage progress = new AppLevelProgressMessage();
				progress.levelProgress.stars = id < level ? 1 : 0;
				progress.levelProgress.highScore = id < level ? 1500 : 0;
				session.Server.User.AppUserInfo.levelProgress.data[id] = progress;
			}
			// The user's level is set along with the progress, and the quest level checks below
			// compare against it.
			session.Server.User.UserInfo.level = level;
		}

		// From the map: level 5's node, its start dialog's Play, the debug panel's Win, then Next back to the map (its HUD shows on coming back).
		private static readonly string[] WinLevel5 = { "frames 200", "touch 439 568", "frames 30", "click PlayButton", "frames 200", "click WinButton", "wait 45", "click NextButton", "frames 100" };

		private static Button GoButtonOf(string questTitle)
		{
			// Finds the quest cell whose texts include the title and returns its GoButton. First
			// throws when no cell shows that title, which fails the test.
			return Object.FindObjectsOfType<QuestCellView>().Where(cell => cell.GetComponentsInChildren<Text>().Any(t => t.text == questTitle))
				.Select(cell => cell.transform.Find("GoButton").GetComponent<Button>()).First();
		}

		[Fact]
		public void QuestsShowAtTheirLevelMoveOnWithPlayAndCompleteWithRewards()
		{
			using (Session session = new Session())
			{
				AtLevel(session, 5);
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run(WinLevel5);
				string screen = Player.Screen.Look();
				// After level 5 is won, level 6's timed quest introduces itself and the level 5
				// quest is no longer listed.
				Assert.Contains("view QuestIntroDialog:\n  Title: Beat level 6 within a day\n  Description: Finish level 6 within a day to win 5 more gems.", screen);
				Assert.Contains("Description: Spend 100 coins", screen);
				Assert.DoesNotContain("Description: Beat level 5", screen);
				Assert.Contains("[SlideButton]", screen);
				Assert.Contains("QuestTaskChangeEventMessage: quest 3 task 0 at", session.Log);
				Assert.Contains("QuestTaskChangeEventMessage: quest 4 task 0 at", session.Log);
				Assert.Contains("QuestCompleteChangeEventMessage: quest 1 \"Beat level 5\" done, gems 15", session.Log);
				// The 15 gems include the RewardAmount of 5 that the completed-quest dialog shows
				// below.
				Assert.Equal(15, UserInfo.Instance.FavorAmount);
				// The completed-quest dialog waits behind the intro dialog and shows once the
				// intro closes.
				session.Run("click QuestIntroDialog/CloseButton", "frames 60");
				Assert.Contains("view QuestCompletedDialog:\n  Header: Quest complete!\n  Description: Beat level 5\n  RewardAmount: 5", Player.Screen.Look());
			}
		}

		[Fact]
		public void BelowTheirLevelNoQuestShows()
		{
			using (Session session = new Session())
			{
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				// A new user starts inside level 1, so the win needs no map tap, and no quest is
				// active at that level.
				session.Run("frames 200", "click WinButton", "wait 15", "click NextButton", "frames 60");
				string screen = Player.Screen.Look();
				Assert.Contains("view WorldMapRootView:", screen);
				Assert.DoesNotContain("Slide", screen);
				Assert.DoesNotContain("Quest", screen);
				Assert.Empty(QuestManager.Instance.ActiveQuests);
			}
		}

		[Fact]
		public void QuestActionsRunWhenFollowedAndFollowedQuestsStaySeen()
		{
			using (Session session = new Session())
			{
				AtLevel(session, 5);
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run(WinLevel5);
				Assert.True(QuestManager.Instance.LoadQuestById(5).IsNew);
				Host.Click(GoButtonOf("Spend 100 coins").gameObject);
				// The cross-promo item and its Go button each open the same store link, which is
				// why two OpenURL lines are counted below.
				session.Run("frames 10", "click QuestsCrossPromoItemView(Clone)/CrossPromoButton", "click QuestsCrossPromoItemView(Clone)/GoButton", "wait 21");
				Assert.Contains("QuestCompleteChangeEventMessage: quest 5 \"Spend 100 coins\" done", session.Log);
				Assert.Equal(2, session.Log.Split('\n').Count(l => l.StartsWith("Application.OpenURL https://play.google.com/store/apps/details?id=com.example.othergame")));
				// The seen flag is keyed by the quest id as a string, and it must survive the Quit
				// and Launch below, while quest 4 stays new.
				Assert.True(SeenFlagManager.HasSeen("6", SeenFlagType.Quest));
				session.Quit();
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run("frames 60");
				Assert.False(QuestManager.Instance.LoadQuestById(6).IsNew);
				Assert.True(QuestManager.Instance.LoadQuestById(4).IsNew);
			}
		}

		[Fact]
		public void TheSpendCoinsQuestTakesItsCoins()
		{
			using (Session session = new Session())
			{
				AtLevel(session, 5);
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run(WinLevel5);
				// The cash before the quest; completion must take exactly 100 from it on both the
				// server and the client.
				int cash = UserInfo.Instance.Cash;
				Host.Click(GoButtonOf("Spend 100 coins").gameObject);
				Assert.True(session.RunUntil(() => session.Log.Contains("QuestCompleteChangeEventMessage: quest 5")), session.Log);
				// The wait lets the server and the client both reach their final totals before
				// they are compared.
				session.Run("wait 3");
				Assert.Equal(cash - 100, session.Server.User.UserInfo.cash);
				Assert.Equal(cash - 100, UserInfo.Instance.Cash);
			}
		}

		[Fact]
		public void ASpendCoinsQuestRefusedForItsCoinsIsNotDoneAndPaysNothing()
		{
			using (Session session = new Session())
			{
				AtLevel(session, 5);
				// 50 coins is less than the 100 the quest spends.
				session.Server.User.UserInfo.cash = 50;
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run("frames 200");
				int gems = session.Server.User.UserInfo.favorAmount;
				Host.Click(GoButtonOf("Spend 100 coins").gameObject);
				// A completion event still appears in the log; the checks below show the quest
				// stays incomplete and no gems are paid on either side.
				Assert.True(session.RunUntil(() => session.Log.Contains("QuestCompleteChangeEventMessage")), session.Log);
				session.Run("wait 3");
				Assert.False(session.Server.User.QuestProgress(5).isComplete);
				Assert.Equal(gems, session.Server.User.UserInfo.favorAmount);
				Assert.Equal(gems, UserInfo.Instance.FavorAmount);
				session.Quit();
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run("frames 200");
				// After the relaunch the quest is still open and still listed on the screen.
				Assert.False(QuestManager.Instance.LoadQuestById(5).IsComplete);
				Assert.Contains("Description: Spend 100 coins", Player.Screen.Look());
			}
		}

		[Fact]
		public void NoticesArePresentedByTheirControllers()
		{
			using (Session session = new Session())
			{
				// With notices on, the server's notices show one at a time, each after the
				// previous one is dealt with.
				session.Server.Notices = true;
				AtLevel(session, 2);
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run("frames 200");
				Assert.Contains("view RateThisGameDialog:\n  Title: Enjoying the game?\n  Please rate us on the store.", Player.Screen.Look());
				session.Run("click RateButton", "frames 60");
				Assert.Contains("Application.OpenURL https://play.google.com/store/apps/details?id=com.example.match3", session.Log);
				Assert.Contains("view ValuePackDialog:\n  Title: Value pack\n  Description: 100 gems", Player.Screen.Look());
				session.Run("click ValuePackDialog/CloseButton", "frames 60");
				Assert.Contains("view MandatoryNoticeDialog:\n  Title: New version\n  A new version of the game is out.\n  [UrlButton]", Player.Screen.Look());
			}
		}

		[Fact]
		public void TutorialPlaysWithTheHandResumesFromItsSavedStepAndEnds()
		{
			using (Session session = new Session())
			{
				AtLevel(session, 5);
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run(WinLevel5);
				Assert.Contains("view TutorialHand:", Player.Screen.Look());
				session.Run("click SlideButton", "frames 30");
				// The slide button moves the tutorial to step 2, and that step is stored on the
				// server.
				Assert.Equal(2, session.Server.User.TutorialProgress(1).stepId);
				// After the relaunch the next level is played from the map, and the tutorial hand
				// returns from the saved step.
				string relaunch = session.Relaunch("", "frames 200", "touch 439 272", "frames 30", "click PlayButton", "frames 200", "click WinButton", "wait 45", "click NextButton", "frames 100", "look", "click GoButton", "frames 30");
				Assert.Contains("view TutorialHand:", relaunch);
				Assert.Equal(Belsavel.Tutorials.TutorialProgressState.Completed, session.Server.User.TutorialProgress(1).State);
				// Step 2 starts twice, once before and once after the relaunch, then completes;
				// step 1 is not played again.
				Assert.Equal(new[] { "step 1 Started", "step 2 Started", "step 2 Started", "step 2 Completed" },
					session.Server.User.EventLog.Where(e => e.Contains("tutorial 1")).Select(e => e.Substring(e.IndexOf("step"))));
			}
		}

		private class TilesDestroyed : IEvent, IKeyValueMatchableHolder
		{
			public List<KeyValueMatchable> Matchables { get; private set; }

			public TilesDestroyed(int tileType, int amount)
			{
				// Each key names a QuestCriterionMessage field and the value it must match. The
				// name is always "5", the category is the tile type, and the amount goes in as
				// "exact".
				Matchables = new List<KeyValueMatchable> { new KeyValueMatchable("QuestCriterionMessage.name", "5"), new KeyValueMatchable("QuestCriterionMessage.category", tileType),
					new KeyValueMatchable("QuestCriterionMessage.exact", amount) };
			}

			public string GetEventIdentifier()
			{
				return "DestroyTiles";
			}
		}

		[Fact]
		public void QuestsStartOnTheirRequirementsExpireInTimeAndCountTaskAmounts()
		{
			using (Session session = new Session())
			{
				AtLevel(session, 5);
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run("frames 60");
				// At level 5, minLevel 6 is too high and maxLevel 4 too low, while a quest limited
				// to 5..5 can start.
				Assert.False(new Quest(new QuestMessage { questId = 101, minLevel = 6 }).CanStart());
				Assert.True(new Quest(new QuestMessage { questId = 102, minLevel = 5, maxLevel = 5 }).CanStart());
				Assert.False(new Quest(new QuestMessage { questId = 103, maxLevel = 4 }).CanStart());
				// A release time an hour ahead keeps the quest from starting.
				Assert.False(new Quest(new QuestMessage { questId = 104, releaseTime = TimeUtils.Now + 3600 }).CanStart());
				Assert.False(QuestManager.Instance.LoadQuestById(2).CanStart());
				// Giving active quest 1 group 9 blocks any other quest in group 9.
				QuestManager.Instance.LoadQuestById(1).GetData().mutuallyExclusiveGroupId = 9;
				Assert.False(new Quest(new QuestMessage { questId = 105, mutuallyExclusiveGroupId = 9 }).CanStart());

				Quest expired = new Quest(new QuestMessage { questId = 106, expirationTime = TimeUtils.Now - 1 });
				Assert.True(expired.IsExpired);
				Assert.False(expired.CanStart());
				Quest timed = new Quest(new QuestMessage { questId = 107, timeLimit = 60, tasks = new[] { new QuestTaskMessage { eventName = "CompleteLevel" } } });
				timed.Start();
				Assert.False(timed.IsExpired);
				// Moving the start back 120 seconds puts the quest past its 60-second limit, so
				// CompleteIfPossible marks it expired, not complete.
				QuestProgressDictionary.Instance.GetProgressForQuest(107).startTime -= 120;
				timed.CompleteIfPossible();
				Assert.True(QuestProgressDictionary.Instance.GetProgressForQuest(107).isExpired);
				Assert.False(timed.IsComplete);

				IQuestTask clearRedTiles = QuestManager.Instance.LoadQuestById(4).Tasks[0];
				// Only tile type 1 counts toward this task. Two events of 12 give 24, and progress
				// 0.8 means a goal of 30; the type 2 event adds nothing. The later event of 6
				// brings the count to 30 and completes the quest.
				EventManager.BroadcastEvent(new TilesDestroyed(1, 12));
				EventManager.BroadcastEvent(new TilesDestroyed(2, 50));
				EventManager.BroadcastEvent(new TilesDestroyed(1, 12));
				Assert.Equal(0.8, clearRedTiles.GetProgress(), 3);
				Assert.False(QuestManager.Instance.LoadQuestById(4).IsComplete);
				EventManager.BroadcastEvent(new TilesDestroyed(1, 6));
				Assert.True(QuestManager.Instance.LoadQuestById(4).IsComplete);
				Assert.Equal(12, UserInfo.Instance.FavorAmount);
			}
		}

		[Fact]
		public void ATimedQuestExpiresAfterItsTimeAcrossARelogin()
		{
			using (Session session = new Session())
			{
				AtLevel(session, 6);
				// With quest 1 done, timed quest 2 becomes active at level 6.
				session.Server.User.QuestProgress(1).isComplete = true;
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run("frames 200");
				Assert.True(QuestManager.Instance.IsActiveQuest(2));
				// The long wait runs past quest 2's time limit before the relogin.
				session.Run("wait 90000", "click SettingsButton", "frames 30", "click SoundsToggle", "click CloseButton", "wait 25");
				session.Quit();
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run("frames 200");
				Assert.True(QuestManager.Instance.LoadQuestById(2).IsExpired);
				Assert.DoesNotContain("Beat level 6 within a day", Player.Screen.Look());
			}
		}

		[Fact]
		public void ADoneTutorialIsNotPlayedAgain()
		{
			using (Session session = new Session())
			{
				// Writes the server's tutorial model directly; set before Launch, it makes the
				// client start with tutorial 1 completed.
				Belsavel.Tutorials.UserTutorialProgressDictionaryMessage progress = (Belsavel.Tutorials.UserTutorialProgressDictionaryMessage)session.Server.User.Models["TutorialProgress"];
				progress.data[1] = new Belsavel.Tutorials.UserTutorialProgressMessage { tutorialId = 1, stepId = 2, State = Belsavel.Tutorials.TutorialProgressState.Completed };
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				Assert.False(Belsavel.Tutorials.TutorialManager.Instance.PlayTutorial(1));
				// Clearing the entries and relaunching lets tutorial 1 play again, showing the
				// refusal came from the stored progress.
				progress.data.Clear();
				session.Quit();
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				Assert.True(Belsavel.Tutorials.TutorialManager.Instance.PlayTutorial(1));
			}
		}
	}
}
