/*
 * Walks the main screens: from the map through the start dialog into a level, then pause, win,
 * lose, settings, the back key, sound, and queued background dialogs. Most tests begin with
 * StartLevelOne, which relies on a new user going straight into level 1 and waits until the board
 * is idle. Energy is read from EnergyManager before an action and compared after it. Values read
 * from session.Server show that a change reached the server.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Belsavel.Core;
using Belsavel.Energy;
using Belsavel.Game;
using Belsavel.Levels;
using Belsavel.UI;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class ScreensTests
	{
		[Fact]
		public void TheMapsLevelNodeOpensTheStartDialogAndPlaySpendsEnergyAndStartsTheLevel()
		{
			using (Session session = new Session())
			{
				AppLevelProgressMessage progress = new AppLevelProgressMessage();
				progress.levelProgress = new LevelProgressMessage { highScore = 3000, stars = 3 };
				session.Server.User.AppUserInfo.levelProgress.data[1] = progress;
				session.Server.User.AppUserInfo.levelProgress.data[2] = new AppLevelProgressMessage { levelProgress = new LevelProgressMessage() };
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				// Three conditions must hold: a node exists, nothing is presenting, and level 2's
				// entry has been drawn.
				Assert.True(session.RunUntil(() => UnityEngine.Object.FindObjectOfType<WorldMapNode>() != null && !ViewPresentationManager.Instance.IsPresenting() && Look().Contains("level 2: 0 stars at")), session.Log);
				session.Run("frames 10");
				// The node position is read from the screen text, not fixed, and the two captured
				// numbers become the touch command.
				Match node = Regex.Match(Look(), "level 2: 0 stars at ([0-9]+) ([0-9]+)");
				session.Run("touch " + node.Groups[1] + " " + node.Groups[2], "frames 30");
				string start = Look();
				// "---" shows no stars for a level not yet won.
				Assert.Contains("view LevelStartDialog:\n  Header: Level 2\n  Description: Free the fish under the ice!\n  stars: ---\n", start);
				int energy = EnergyManager.Instance.Energy();
				session.Run("click PlayButton", "wait 4");
				string game = Look();
				Assert.Contains("view PuzzleRootView:", game);
				Assert.Contains("view GameStartSlider:\n  Text: Free the fish in ", game);
				Assert.DoesNotContain("LevelStartDialog", game);
				// Play takes one energy at once.
				Assert.Equal(energy - 1, EnergyManager.Instance.Energy());
				session.Run("wait 20");
				// After the longer wait, the level start has been logged and the slider is gone.
				Assert.Contains("StartLevelChangeEventMessage", session.Log);
				Assert.DoesNotContain("GameStartSlider", Look());
			}
		}

		[Fact]
		public void PauseAsksBeforeLeavingAPlayedLevelThenReplaysOrExitsToTheMap()
		{
			using (Session session = StartLevelOne())
			{
				int energy = EnergyManager.Instance.Energy();
				// One swap makes the level played, which is why Replay then asks for confirmation.
				session.Run("swap 1 4 2 4", "frames 60", "click PauseButton", "frames 10");
				Assert.Contains("view LevelPauseDialog:\n  Level: Level 1\n  [ResumeButton] [ReplayButton] [ExitButton]", Look());
				// Answering No keeps the level; the second Replay is confirmed with Yes.
				session.Run("click ReplayButton", "frames 10", "click NoButton", "frames 10");
				Assert.DoesNotContain("ExitLevelConfirmationDialog", Look());
				session.Run("click ReplayButton", "frames 10");
				Assert.Contains("view ExitLevelConfirmationDialog:", Look());
				session.Run("click YesButton");
				Assert.True(session.RunUntil(() => AppGameController.Instance.IsPlaying() && AppGameController.Instance.MovesLeft() == 20), session.Log);
				Assert.DoesNotContain("LevelPauseDialog", Look());
				Assert.Equal(energy - 1, EnergyManager.Instance.Energy());
				// No move is made after the replay, so exiting hands back the replay's energy,
				// returning the count to its value before the replay.
				session.Run("frames 30", "click PauseButton", "frames 10", "click ExitButton", "wait 3");
				Assert.Contains("map HUD:", Look());
				Assert.DoesNotContain("LevelPauseDialog", Look());
				Assert.Equal(energy, EnergyManager.Instance.Energy());
			}
		}

		[Fact]
		public void LeavingALevelWithNoMoveGivesTheEnergyBackAtTheServerToo()
		{
			using (Session session = StartLevelOne())
			{
				session.Run("click PauseButton", "frames 10", "click ExitButton");
				Assert.True(session.RunUntil(() => session.Log.Contains("FinishLevelChangeEventMessage: level 1, score 0, stars -1")), session.Log);
				session.Run("wait 3");
				// Both the server and the client hold 5, the energy before level 1 was started.
				Assert.Equal(5, session.Server.User.UserInfo.energy);
				Assert.Equal(5, EnergyManager.Instance.Energy());
			}
		}

		[Fact]
		public void WinShowsScoreAndStarsAndNextOpensTheNextLevelsStartDialog()
		{
			using (Session session = StartLevelOne())
			{
				session.Run("click WinButton");
				Assert.True(session.RunUntil(() => Look().Contains("view LevelWinDialog:"), 1200), session.Log);
				session.Run("wait 4");
				Assert.Contains("view LevelWinDialog:\n  Level: Level 1\n  Score: 8,140\n  stars: ***\n  [NextButton] [ReplayButton]", Look());
				Assert.Contains("sound: bg_level_win.wav", session.Log);
				session.Run("click NextButton", "wait 6");
				Assert.Contains("view LevelStartDialog:\n  Header: Level 2\n", Look());
				session.Run("click PlayButton");
				Assert.True(session.RunUntil(() => AppGameController.Instance.IsPlaying() && Look().Contains("board: level 2,")), Look());
				// Level 1's three stars are stored on the server.
				Assert.Equal(3, ((AppLevelProgressMessage)session.Server.User.AppUserInfo.levelProgress.data[1]).levelProgress.stars);
			}
		}

		[Fact]
		public void LoseOffersMovesThenShowsTheLivesAndReplaysOrGoesToTheMap()
		{
			using (Session session = StartLevelOne())
			{
				session.Run("swap 1 4 2 4", "frames 60", "click LoseButton", "wait 3");
				Assert.Contains("view LevelLoseUpsellDialog:", Look());
				session.Run("click GiveUpButton", "wait 3");
				Assert.Contains("view LevelLoseDialog:\n  Level: Level 1\n  Out of moves!\n  lives: <3 <3 <3 <3 </3\n  [ReplayButton] [GiveUpButton]", Look());
				session.Run("click ReplayButton", "wait 3");
				Assert.True(AppGameController.Instance.IsPlaying());
				// Energy starts at 5; playing level 1 leaves 4, the hearts shown above, and the
				// replay takes another, leaving 3.
				Assert.Equal(3, EnergyManager.Instance.Energy());
				// The second GiveUp leaves the lose dialog for the map, where energy stays 3.
				session.Run("swap 1 4 2 4", "frames 60", "click LoseButton", "wait 3", "click GiveUpButton", "wait 3", "click GiveUpButton", "wait 3");
				string map = Look();
				Assert.Contains("map HUD: energy \"3\"", map);
				Assert.DoesNotContain("LevelLoseDialog", map);
			}
		}

		[Fact]
		public void SettingsAreSentAndKeptAfterARestartAndHelpLinksAskBeforeOpening()
		{
			using (Session session = StartLevelOne())
			{
				session.Run("click PauseButton", "frames 10", "click ExitButton", "wait 3", "click SettingsButton", "frames 10");
				Assert.True(Look().Contains("view SettingsDialog:"), session.Log + Look());
				Assert.Contains("view SettingsDialog:\n  Title: Settings\n  SoundsToggle: on\n  MusicToggle: on\n  NotificationsToggle: on\n  HintsToggle: on\n", Look());
				session.Run("click SoundsToggle", "click MusicToggle", "click HintsToggle", "click HelpButton", "frames 10", "click TermsButton", "frames 10");
				Assert.Contains("view MessageDialog:\n  Header: Attention\n  This will open your browser. Continue?\n  [PositiveButton] [CloseButton]", Look());
				Assert.DoesNotContain("Application.OpenURL", session.Log);
				session.Run("click PositiveButton", "frames 10", "wait 25");
				Assert.Contains("Application.OpenURL http://www.gamestudio.example/terms", session.Log);
				Assert.DoesNotContain("MessageDialog", Look());
				// The toggles reached the server user's settings.
				Assert.False(session.Server.User.UserInfo.settings.soundSettings.isEffectsSoundEnabled);
				Assert.False(session.Server.User.UserInfo.settings.soundSettings.isMusicSoundEnabled);
				Assert.False(session.Server.User.AppUserInfo.puzzleUserInfo.isHintsEnabled);
				// After the relaunch the same exit path leads to Settings, where the off values
				// are read back.
				string relaunch = session.Relaunch("", "wait 8", "click PauseButton", "frames 10", "click ExitButton", "wait 3", "click SettingsButton", "frames 10", "look");
				Assert.Contains("  SoundsToggle: off\n  MusicToggle: off\n  NotificationsToggle: on\n  HintsToggle: off\n", relaunch.Replace("\r", ""));
			}
		}

		[Fact]
		public void BackPausesTheLevelHidesTheTopDialogAndOnTheMapAsksToQuit()
		{
			using (Session session = StartLevelOne())
			{
				session.Run("back", "frames 10");
				Assert.Contains("view LevelPauseDialog:", Look());
				Assert.False(AppGameController.Instance.IsPlaying());
				session.Run("back", "frames 10");
				Assert.DoesNotContain("LevelPauseDialog", Look());
				Assert.True(AppGameController.Instance.IsPlaying());
				session.Run("click PauseButton", "frames 10", "click ExitButton", "wait 3", "back", "frames 10");
				Assert.Contains("view MessageDialog:\n  Header: Leave the game?\n  Do you want to quit?\n", Look());
				session.Run("back", "frames 10");
				Assert.DoesNotContain("MessageDialog", Look());
				Assert.False(Host.QuitRequested);
				// On the map, back asks to quit, and only PositiveButton sets QuitRequested.
				session.Run("back", "frames 10", "click PositiveButton");
				Assert.True(Host.QuitRequested);
			}
		}

		[Fact]
		public void MusicAndSoundsPlayUntilTurnedOffAndStaySilentAfterARestart()
		{
			using (Session session = StartLevelOne())
			{
				Assert.Contains("sound: bg_mode_recipe.wav", session.Log);
				session.Run("swap 1 4 2 4", "frames 60");
				Assert.Contains("sound: sfx_swap_valid.wav", session.Log);
				Assert.Contains("sound: sfx_match_1.wav", session.Log);
				// Yes answers the leave confirmation raised because a swap was made.
				session.Run("click PauseButton", "frames 10", "click ExitButton", "frames 10", "click YesButton", "wait 3", "click SettingsButton", "frames 10", "click SoundsToggle", "click MusicToggle", "click CloseButton", "wait 25");
				// Counts the sound lines so far; playing again with sounds off must add none.
				int heard = Sounds(session.Log);
				Assert.True(session.RunUntil(() => Look().Contains("level 1: 0 stars at"), 600), Look());
				Match node = Regex.Match(Look(), "level 1: 0 stars at ([0-9]+) ([0-9]+)");
				session.Run("touch " + node.Groups[1] + " " + node.Groups[2], "frames 30", "click PlayButton", "wait 4", "swap 1 4 2 4", "frames 60");
				Assert.Equal(heard, Sounds(session.Log));
				string relaunch = session.Relaunch("", "wait 8", "swap 1 4 2 4", "frames 60");
				// The settings stay off after a restart, so the new run's output has no sound
				// lines.
				Assert.DoesNotContain("sound:", relaunch);
			}
		}

		[Fact]
		public void ABackgroundViewWaitsUntilTheOneShownBeforeItIsDismissed()
		{
			using (Session session = StartLevelOne())
			{
				session.Run("click PauseButton", "frames 10", "click ExitButton", "wait 3");
				// Both dialogs are queued as background presentations; only the first shows until
				// its PositiveButton dismisses it.
				MessageViewController.Present(new MessageViewController("First", "one", "MessageDialog", null, null, null, null, false), ViewPresentation.Background);
				MessageViewController.Present(new MessageViewController("Second", "two", "MessageDialog", null, null, null, null, false), ViewPresentation.Background);
				session.Run("frames 10");
				Assert.Contains("Header: First", Look());
				Assert.DoesNotContain("Header: Second", Look());
				session.Run("click PositiveButton", "frames 10");
				Assert.DoesNotContain("Header: First", Look());
				Assert.Contains("Header: Second", Look());
			}
		}

		// A new user goes straight into level 1; waits until it plays.
		private static Session StartLevelOne()
		{
			Session session = new Session();
			session.Launch();
			Assert.True(session.InGame(), session.Log);
			// Waits up to 600 for play on an idle board, then 30 more frames.
			Assert.True(session.RunUntil(() => AppGameController.Instance.IsPlaying() && AppGameController.Instance.BoardIsIdle(), 600), session.Log);
			session.Run("frames 30");
			return session;
		}

		private static int Sounds(string log)
		{
			// Counts the log lines that begin with "sound: ".
			return log.Split('\n').Count(line => line.StartsWith("sound: "));
		}

		private static string Look()
		{
			return Player.Screen.Look().Replace("\r", "");
		}
	}
}
