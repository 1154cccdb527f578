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
		public void Debug()
		{
			using (Session session = new Session())
			{
				session.Launch();
				Assert.True(session.InGame(), session.Log);
				session.Run("frames 200", "click WinButton", "wait 15", "click NextButton", "frames 10");
				System.Console.WriteLine("VPM1: " + ViewPresentationManager.Instance);
				session.Run("wait 3");
				System.Console.WriteLine("VPM2: " + ViewPresentationManager.Instance);
				session.Run("wait 5", "look");
				System.Console.WriteLine("VPM3: " + ViewPresentationManager.Instance);
				System.Console.WriteLine(string.Join("\n", session.Log.Split('\n').Where(l => !l.StartsWith("sound: sfx") && !l.StartsWith("   at "))));
			}
		}
	}
}
