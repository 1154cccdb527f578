// The Unity player's part: what a screen would show, read from the scene's objects.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Screen
	{
		public static string Look()
		{
			StringBuilder text = new StringBuilder();
			text.AppendLine("scene: " + Host.CurrentScene);
			foreach (Canvas canvas in Shown<Canvas>().Where(c => c.transform.parent == null || c.transform.parent.GetComponentInParent<Canvas>() == null))
			{
				text.AppendLine("view " + canvas.name + ":");
				foreach (Transform child in Descendants(canvas.transform).Where(t => t.gameObject.activeInHierarchy))
				{
					Text label = child.GetComponent<Text>();
					if (label != null && !string.IsNullOrEmpty(label.text))
					{
						text.AppendLine("  " + label.text);
					}
					if (child.GetComponent<Button>() != null)
					{
						text.AppendLine("  [" + child.name + "]");
					}
				}
			}
			LookMap(text);
			LookBoard(text);
			return text.ToString();
		}

		// The map's HUD values (player/Map.cs) and the board during a level (player/Board.cs).
		static partial void LookMap(StringBuilder text);
		static partial void LookBoard(StringBuilder text);

		public static Button FindButton(string name)
		{
			return Shown<Button>().FirstOrDefault(b => b.name.EndsWith(name) || Path(b.transform).EndsWith(name));
		}

		private static IEnumerable<T> Shown<T>() where T : Component
		{
			return Host.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null);
		}

		private static IEnumerable<Transform> Descendants(Transform parent)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				yield return child;
				foreach (Transform grandchild in Descendants(child))
				{
					yield return grandchild;
				}
			}
		}

		private static string Path(Transform transform)
		{
			return transform.parent == null ? transform.name : Path(transform.parent) + "/" + transform.name;
		}
	}
}
