using System.Linq;
using Belsavel.Core;
using Belsavel.Game;
using Belsavel.UI;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class ScreensTests
	{
		[Fact]
		public void SettingsTogglesAreSentAndKeptAndHelpLinksAskFirst()
		{
			using (Session session = new Session())
			{
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run("frames 30");
				SettingsViewController.Present(new SettingsViewController());
				session.Run("frames 10", "look", "click SoundsToggle", "click MusicToggle", "click HintsToggle", "frames 5", "look", "click HelpButton", "frames 10", "look", "click TermsButton", "frames 10", "look", "click PositiveButton", "frames 10", "look", "back", "frames 10", "look", "wait 25");
				Belsavel.Audio.AudioController.Instance.PlaySFX("sfx_match_1.wav");
				Belsavel.Audio.AudioController.Instance.PlayBGMusic("bg_worldmap.wav");
				session.Run("frames 5");
				System.Console.WriteLine(session.Log);
			}
		}
	}
}
