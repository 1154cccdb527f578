/*
 * Drives a running game session with scripted input commands (drag, click, pinch, touch, frames,
 * wait) and then checks the text dump that Look returns. Start, Look and Slot come from
 * CellBoardTests. Each test opens its own session in a using block, so no board, camera or reward
 * state carries over between tests. The checks cover a walker re-planning its path to a pantry
 * cell, camera panning and zoom limits, mesh merging and baking, and reward doobers shown and
 * collected through InteractiveRewardManager. The assertions match exact substrings, so any change
 * to the dump's wording or number format breaks them.
 */
using System.Text.RegularExpressions;
using Belsavel.InteractiveReward;
using Belsavel.Rewards;
using UnityEngine;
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
				// Twenty frames give the walker time to plan its first path before the dump is
				// read.
				session.Run("frames 20");
				string first = Look(session);
				Assert.Contains("to the pantry of cell 4 at 4,3, path", first);
				// The trailing newline anchors 4,3 as the last step of the path.
				Assert.Contains(" 5,4 5,3 4,3\n", first);
				session.Run("wait 10");
				Assert.Contains("walker NPC at 4,3: to the pantry of cell 4 at 4,3, arrived", Look(session));

				// PlaceButton follows each drag to commit the move. The second drag takes cell 4,
				// and with it its pantry, away from 4,3.
				session.Run("drag " + Slot(1, 1) + " " + Slot(1, 2), "click PlaceButton", "drag " + Slot(4, 4) + " " + Slot(5, 8), "click PlaceButton", "frames 5");
				string look = Look(session);
				Assert.Contains("cell 4: Garden Shed (item 11) at 5,8", look);
				// The walker stays at 4,3, and its new path starts at the neighbouring 3,3, so
				// re-planning begins from where it stands.
				Assert.Contains("walker NPC at 4,3: to the pantry of cell 3 at 0,3, path 3,3 3,2 3,1 2,1 1,1 0,1 0,2 0,3", look);
				session.Run("wait 10");
				Assert.Contains("walker NPC at 0,3: to the pantry of cell 3 at 0,3, arrived", Look(session));
			}
		}

		[Fact]
		public void TheCameraPansZoomsScrollsAtTheEdgeAndCentresOnACell()
		{
			using (Session session = Start())
			{
				Assert.Contains("camera at 3.0,4.5 height 20.0, PlaneLocomotion", Look(session));
				// Dragging one slot to the left moves the camera x from 3.0 to 4.0, so the ground
				// follows the finger.
				session.Run("drag " + Slot(3, 6) + " " + Slot(2, 6), "frames 30");
				string look = Look(session);
				Assert.Contains("camera at 4.0,4.5 height 20.0", look);
				// This touch point of cell 4 is the starting point of the drag below.
				Assert.Contains("cell 4: Garden Shed (item 11) at 4,4 rotation 0, ready, touch 320 521", look);
				// A factor-2 pinch only lowers the height from 20.0 to 18.5. The following 0.5
				// pinch raises it to 19.3, not back to 20.0, so the two pinches do not cancel out.
				session.Run("pinch 320 568 2", "frames 30");
				Assert.Contains("camera at 4.0,4.5 height 18.5", Look(session));
				session.Run("pinch 320 568 0.5", "frames 30");
				Assert.Contains("camera at 4.0,4.5 height 19.3", Look(session));

				// Dragging the cell almost to the left screen edge puts it into editing at 1,4 and
				// scrolls the camera from x 4.0 to 1.4.
				session.Run("drag 320 521 30 521 1", "frames 30");
				look = Look(session);
				Assert.Contains("editing: cell 4 at 1,4", look);
				Assert.Contains("camera at 1.4,4.5 height 19.3, PlaneLocomotion", look);

				// Confirms the moved cell, then picks item 40 from category 1 and places it as a
				// new cell 5.
				session.Run("click PlaceButton", "click Category1", "click Item40", "click PlaceButton", "frames 40");
				look = Look(session);
				// The statue's screen point depends on the camera, so it is read from the dump
				// rather than written into the test.
				string statue = Regex.Match(look, "cell 5: Statue \\(item 40\\) at 3,0 rotation 0, ready, touch (\\d+ \\d+)").Groups[1].Value;
				session.Run("touch " + statue, "frames 40");
				look = Look(session);
				Assert.Contains("selected: cell 5", look);
				// Selecting cell 5 centres the camera on its 3,0 spot. That is why its touch point
				// becomes 320 568, the point the pinches above use.
				Assert.Contains("camera at 3.0,-0.0 height 19.3, PlaneLocomotion", look);
				Assert.Contains("cell 5: Statue (item 40) at 3,0 rotation 0, ready, touch 320 568", look);
			}
		}

		[Fact]
		public void MeshesMergeAndBakeCellsPulseBounceAndFaceTheCamera()
		{
			using (Session session = Start())
			{
				// The NPC's body is baked from the start, before any cell is added.
				string look = Look(session);
				Assert.Contains("baked: NPC/Body (own renderer off)", look);
				session.Run("click Category1", "click Item40", "click PlaceButton", "frames 10");
				look = Look(session);
				Assert.Contains("FPSCounter: 30.00 FPS", look);
				Assert.Contains("mesh of cell 5: own renderer, pulsing, label faces the camera", look);
				// A freshly placed mesh keeps its own renderer; merging only happens after the
				// wait below.
				Assert.Contains("merged meshes: 0", look);
				session.Run("wait 4");
				look = Look(session);
				Assert.Contains("mesh of cell 5: merged, pulsing, label faces the camera", look);
				Assert.Contains("merged meshes: 1 (4 vertices)", look);

				// Touching the screen here takes cell 5 out of the merged mesh for a while; after
				// 40 frames it is merged again.
				session.Run("touch 320 142", "frames 3");
				Assert.Contains("mesh of cell 5: own renderer, pulsing", Look(session));
				session.Run("frames 40");
				Assert.Contains("mesh of cell 5: merged, pulsing", Look(session));
			}
		}

		// A cell placed on a pantry's spot blocks it: the walker goes to the other pantry; the cell stored, it comes back.
		[Fact]
		public void TheGraphFollowsAddedAndRemovedCells()
		{
			using (Session session = Start())
			{
				// The bench is item 4 of category 1. It is dragged from slot 3,0 onto 4,3, the
				// pantry spot of cell 4.
				session.Run("click Category1", "click Item4", "drag " + Slot(3, 0) + " " + Slot(4, 3), "click PlaceButton", "frames 5");
				string look = Look(session);
				Assert.Contains("cell 5: Bench (item 4) at 4,3", look);
				Assert.Contains("to the pantry of cell 3 at 0,3, path", look);
				// Storing the bench frees 4,3 and adds it to the inventory as one Bench.
				session.Run("drag " + Slot(4, 3) + " " + Slot(5, 2), "click StoreButton", "frames 5");
				look = Look(session);
				Assert.Contains("1x Bench", look);
				Assert.Contains("to the pantry of cell 4 at 4,3, path", look);
			}
		}

		// Zooms stop at the least height (10), pans where the camera would look past the ground's bounds.
		[Fact]
		public void TheCameraStaysOverTheBoard()
		{
			using (Session session = Start())
			{
				// Three strong pinches end at height 10.1, just above the least height.
				session.Run("pinch 320 568 8", "frames 30", "pinch 320 568 8", "frames 30", "pinch 320 568 8", "frames 60");
				string look = Look(session);
				Assert.Contains("camera at 3.0,4.5 height 10.1", look);
				// Each drag alone would pan by six slots; the x stops at -0.5 rather than
				// following.
				session.Run("drag " + Slot(3, 7) + " " + Slot(9, 7), "frames 30", "drag " + Slot(3, 7) + " " + Slot(9, 7), "frames 30");
				Assert.Contains("camera at -0.5,4.5 height 10.1", Look(session));
			}
		}

		// Past the scene's three shown doobers the oldest is hidden; collecting them all applies every reward.
		[Fact]
		public void CollectAllCollectsEveryDoober()
		{
			using (Session session = Start())
			{
				for (int i = 0; i < 4; i++)
				{
					// Four rewards of 1 cash each at the same spot, which shows on screen at 415
					// 521.
					InteractiveRewardManager.Instance.Show(new RewardDescriptor { Cash = 1 }, new Vector3(4f, 0f, 4f));
				}
				string look = Look(session);
				Assert.Equal(3, Regex.Matches(look, "doober: .* at 4,4, touch 415 521, shown").Count);
				Assert.Equal(1, Regex.Matches(look, "doober: .* at 4,4, touch 415 521, hidden").Count);
				// CollectAll also takes the hidden doober; one second lets the rewards be applied
				// before the dump is read.
				InteractiveRewardManager.Instance.DooberController.CollectAll();
				session.Run("wait 1");
				look = Look(session);
				Assert.DoesNotContain("doober:", look);
				Assert.Contains("cash 504, gems 10", look);
			}
		}
	}
}
