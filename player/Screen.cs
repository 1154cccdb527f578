// The Unity player's part: what a screen would show, read from the scene's objects.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Belsavel.UI;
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
			foreach (Canvas canvas in Shown<Canvas>().Where(c => c.renderMode != RenderMode.WorldSpace && (c.transform.parent == null || c.transform.parent.GetComponentInParent<Canvas>() == null)))
			{
				LookViews(canvas.transform, text);
			}
			LookMap(text);
			LookBoard(text);
			LookCellBoard(text);
			return text.ToString();
		}

		// Each view a view manager shows (its shown children, those of a nested manager in turn); a canvas without one is a view itself.
		private static void LookViews(Transform holder, StringBuilder text)
		{
			if (holder.GetComponent<ViewManager>() == null)
			{
				LookView(holder, text);
				return;
			}
			for (int i = 0; i < holder.childCount; i++)
			{
				Transform view = holder.GetChild(i);
				if (!view.gameObject.activeInHierarchy)
				{
					continue;
				}
				if (view.GetComponent<ViewManager>() != null)
				{
					LookViews(view, text);
				}
				else
				{
					LookView(view, text);
				}
			}
		}

		// A view by name (a plain picture or effect over the views is left out), then its texts (each after its object's name, but a label or message), switches, stars and lives, and its [buttons] on the last line.
		private static void LookView(Transform view, StringBuilder text)
		{
			StringBuilder lines = new StringBuilder();
			List<string> buttons = new List<string>();
			string stars = "";
			string lives = "";
			foreach (Transform child in Descendants(view).Where(t => t.gameObject.activeInHierarchy))
			{
				Toggle toggle = child.GetComponent<Toggle>();
				if (Regex.IsMatch(child.name, "^Star[0-9]$"))
				{
					Image image = child.GetComponent<Image>();
					stars += (toggle != null ? toggle.isOn : image == null || image.enabled) ? "*" : "-";
				}
				else if (toggle != null && Regex.IsMatch(child.name, "^Life[0-9]$"))
				{
					Animator heart = child.GetComponentInChildren<Animator>();
					lives += toggle.isOn && (heart == null || !heart.GetCurrentAnimatorStateInfo(0).IsName("LoseHeart")) ? "<3 " : "</3 ";
				}
				else if (toggle != null)
				{
					lines.AppendLine("  " + child.name + ": " + (toggle.isOn ? "on" : "off"));
				}
				else if (child.GetComponent<Button>() != null)
				{
					buttons.Add("[" + child.name + "]");
				}
				else
				{
					Text label = child.GetComponent<Text>();
					if (label != null && !string.IsNullOrEmpty(label.text) && child.GetComponentInParent<Button>() == null)
					{
						lines.AppendLine("  " + (child.name == "Label" || child.name == "Message" ? "" : child.name + ": ") + label.text);
					}
				}
			}
			if (stars.Length > 0)
			{
				lines.AppendLine("  stars: " + stars);
			}
			if (lives.Length > 0)
			{
				lines.AppendLine("  lives: " + lives.TrimEnd());
			}
			if (buttons.Count > 0)
			{
				lines.AppendLine("  " + string.Join(" ", buttons));
			}
			if (lines.Length > 0 || view.GetComponent<ShowHideView>() != null)
			{
				text.AppendLine("view " + view.name + ":");
				text.Append(lines);
			}
		}

		// The map's HUD values (player/Map.cs) and the board during a level (player/Board.cs).
		static partial void LookMap(StringBuilder text);
		static partial void LookBoard(StringBuilder text);
		static partial void LookCellBoard(StringBuilder text);

		// The shown button or toggle of that name.
		public static Selectable FindButton(string name)
		{
			return Shown<Selectable>().Where(s => s is Button || s is Toggle).FirstOrDefault(b => b.name.EndsWith(name) || Path(b.transform).EndsWith(name));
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
