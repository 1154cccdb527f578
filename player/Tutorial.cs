// The Unity player's part: the prefabs an in-game tutorial's steps load by name (dialog, arrow, spotlight), and the arrow and spotlight as a screen shows them.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Belsavel.Game;
using Belsavel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		private static void RegisterTutorialPrefabs()
		{
			RegisterNamedPrefab("TutorialDialog", BuildTutorialDialog);
			RegisterNamedPrefab("tutorial_arrow", () => Picture(null, "tutorial_arrow", null).gameObject);
			RegisterNamedPrefab("tutorial_spotlight", BuildTutorialSpotlight);
		}

		// The tutorial's text with its okay button, which hides the dialog (TutorialComponentDialog goes on when it has hidden).
		private static GameObject BuildTutorialDialog()
		{
			GameObject popup = View<Popup>("TutorialDialog");
			Font(popup, "Body", "");
			Press(popup, "OkayButton", "Okay", popup.GetComponent<Popup>(), "Hide");
			return popup;
		}

		// The shade over the screen with its hole, as TutorialComponentSpotlight draws it in the image.
		private static GameObject BuildTutorialSpotlight()
		{
			GameObject popup = View<Popup>("tutorial_spotlight");
			popup.AddComponent<Image>();
			return popup;
		}
	}

	public static partial class Screen
	{
		// The shown tutorial arrow (its direction, the slot it stands over and its screen point) and, while the step grays the board out, the slots it leaves lit.
		private static void LookTutorial(AppPuzzleBoard board, StringBuilder text)
		{
			List<TileSlot> slots = Enumerable.Range(0, board.Width * board.Height).Select(i => board.SlotAtPosition<TileSlot>(i % board.Width, i / board.Width)).Where(s => s.SlotType == TileSlot.Type.Normal).ToList();
			List<TileSlot> lit = slots.Where(s => !s.transform.Find("TutorialOverlay").GetComponent<MeshRenderer>().enabled).ToList();
			TutorialComponentArrow arrow = Shown<TutorialComponentArrow>().FirstOrDefault();
			List<string> parts = new List<string>();
			if (arrow != null)
			{
				TileSlot slot = slots.OrderBy(s => (s.WorldPosition() - arrow.transform.position).sqrMagnitude).First();
				Vector3 point = Camera.main.WorldToScreenPoint(arrow.transform.position);
				parts.Add("arrow " + typeof(TutorialComponentArrow).GetField("_currentDirection", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(arrow) + " over (" + slot.X + "," + slot.Y + "), touch " + Mathf.RoundToInt(point.x) + " " + Mathf.RoundToInt(point.y));
			}
			if (lit.Count < slots.Count)
			{
				parts.Add("spotlighted slots " + (lit.Count > 0 ? string.Join(" ", lit.Select(s => "(" + s.X + "," + s.Y + ")")) : "none"));
			}
			if (parts.Count > 0)
			{
				text.AppendLine("tutorial: " + string.Join("; ", parts));
			}
		}
	}
}
