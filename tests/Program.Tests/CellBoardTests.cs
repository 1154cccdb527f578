using System.Linq;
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
			Assert.True(session.RunUntil(() => Host.CurrentScene == Scenes.CellBoardScene && Object.FindObjectsOfType<Cell>().Any(c => c.item.LoadedItem != null)), session.Log);
			session.Run("frames 10");
			return session;
		}

		internal static string Look(Session session)
		{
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
				session.Run("touch 178 284");
				Assert.Contains("selected: cell 1", Look(session));
				session.Run("touch 415 521");
				Assert.Contains("selected: cell 4", Look(session));
			}
		}
	}
}
