using Xunit;
using static Program.Tests.CellBoardTests;

namespace Program.Tests
{
	public class CellBoardWorldTests
	{
		[Fact]
		public void AWalkerFindsItsPathAcrossTheBoard()
		{
			using (Session session = Start())
			{
				session.Run("frames 20");
				string first = Look(session);
				Assert.Contains("to the pantry of cell 4 at 4,3, path", first);
				Assert.Contains(" 5,4 5,3 4,3\n", first);
				session.Run("wait 10");
				Assert.Contains("walker NPC at 4,3: to the pantry of cell 4 at 4,3, arrived", Look(session));

				session.Run("drag " + Slot(1, 1) + " " + Slot(1, 2), "click PlaceButton", "drag " + Slot(4, 4) + " " + Slot(5, 8), "click PlaceButton", "frames 5");
				string look = Look(session);
				Assert.Contains("cell 4: Garden Shed (item 11) at 5,8", look);
				Assert.Contains("walker NPC at 4,3: to the pantry of cell 3 at 0,3, path 3,3 3,2 3,1 2,1 1,1 0,1 0,2 0,3", look);
				session.Run("wait 10");
				Assert.Contains("walker NPC at 0,3: to the pantry of cell 3 at 0,3, arrived", Look(session));
			}
		}
	}
}
