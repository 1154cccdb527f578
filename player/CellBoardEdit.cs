// The Unity player's part: the city-builder's expansion signs, the ground and wall edit modes' menus (tap outside to leave) and the expansion view, as the code looks them up.
using System;
using System.Linq;
using System.Text;
using Belsavel.CellBoard;
using Belsavel.Expansion;
using Belsavel.GameModes;
using Belsavel.InputHandling;
using TypeReferences;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		// Ground tiles and walls tagged as the edit modes' tap-outside ignores them; a wall stands on the board's edge, half a slot out (as the expansion's wall_construction does).
		private static void RegisterCellBoardEdit()
		{
			foreach (string name in new[] { "item_101", "item_102" })
			{
				string tile = name;
				RegisterNamedPrefab(tile, () => Tagged(new GameObject(tile, ItemModels[tile]), "Ground"));
			}
			foreach (string name in new[] { "item_201", "item_202" })
			{
				string wall = name;
				RegisterNamedPrefab(wall, () =>
				{
					GameObject model = Tagged(new GameObject(wall, ItemModels[wall]), "Wall");
					model.GetComponent<BoxCollider>().center = new Vector3(0f, 1f, -0.5f);
					model.GetComponent<BoxCollider>().size = new Vector3(1f, 2f, 0.2f);
					return model;
				});
			}
		}

		private static GameObject Tagged(GameObject model, string tag)
		{
			model.tag = tag;
			return model;
		}

		// The expansion view and the edit modes' menus.
		private static void BuildCellBoardEditCanvas()
		{
			GameObject canvas = new GameObject("CellBoardEditCanvas", typeof(RectTransform));
			canvas.AddComponent<Canvas>();
			GameObject expansionMenu = Ui(canvas, "ExpansionMenu");
			ExpansionView view = canvas.AddComponent<ExpansionView>();
			view.menu = expansionMenu;
			view.label = Ui(expansionMenu, "Label").AddComponent<Text>();
			Press(expansionMenu, "StartExpansionButton", "Start", view, "StartExpansion");
			Press(expansionMenu, "SpeedUpExpansionButton", "Speed up", view, "SpeedUp");
			Press(expansionMenu, "CloseExpansionButton", "Close", view, "Hide");
			EditModeMenu(canvas, "GroundEditMenu", typeof(GroundEditMode), "Ground");
			EditModeMenu(canvas, "WallEditMenu", typeof(WallEditMode), "Wall");
		}

		// A menu shown while its edit mode is on: its Done button leaves the mode, and so does a tap outside it that hits none of the mode's tiles.
		private static void EditModeMenu(GameObject canvas, string name, Type mode, string tileTag)
		{
			GameObject menu = Ui(canvas, name);
			menu.AddComponent<Image>();
			menu.AddComponent<TappableObject>();
			TapOutsideObjectToExitGameMode tapOutside = menu.AddComponent<TapOutsideObjectToExitGameMode>();
			tapOutside.gameMode = new ClassTypeReference(mode);
			tapOutside.debugKeyPress = KeyCode.None;
			tapOutside.ignoreTags = new[] { tileTag };
			EditModeView view = canvas.AddComponent<EditModeView>();
			view.gameMode = new ClassTypeReference(mode);
			view.menu = menu;
			view.label = Ui(menu, "Label").AddComponent<Text>();
			Press(menu, "DoneButton", "Done", view, "Done");
		}

		// The sign over an expansion not yet finished: tapped, it opens the expansion view; the progress bar shows while it expands.
		private static GameObject BuildExpansionSignPrefab()
		{
			GameObject sign = new GameObject("ExpansionSign");
			sign.AddComponent<BoxCollider>().size = new Vector3(1f, 3f, 1f);
			sign.AddComponent<TappableObject>();
			sign.AddComponent<Animator>();
			sign.AddComponent<AppExpansionSignBehaviour>();
			GameObject bar = Ui(sign, "ProgressBarView");
			ProgressBarView progress = bar.AddComponent<ProgressBarView>();
			Serialize(progress, "_fillImage", Ui(bar, "Fill").AddComponent<Image>());
			Serialize(progress, "_timeLeftText", Ui(bar, "TimeLeft").AddComponent<Text>());
			bar.SetActive(false);
			return sign;
		}
	}
}

namespace Player
{
	public static partial class Screen
	{
		// The edit mode on, the expansions' construction sites and the wall decoration being edited.
		private static void LookCellBoardEdit(StringBuilder text)
		{
			GameMode mode = GameModeManager.Instance.CurrentGameMode;
			if (mode != null)
			{
				text.AppendLine("  game mode: " + mode.GetType().Name + (mode is GroundEditMode ? " (tile " + ItemName(GroundEditMode.tileId) + ")" : mode is WallEditMode ? " (tile " + ItemName(WallEditMode.tileId) + ")" : ""));
			}
			foreach (ExpansionProgressDisplay display in UnityEngine.Object.FindObjectsOfType<ExpansionProgressDisplay>())
			{
				Transform block = display.transform.parent.parent.Find("ExpansionBlock");
				ProgressBarView bar = display.GetComponentInChildren<ProgressBarView>();
				if (block != null)
				{
					int tiles = block.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("tile_construction"));
					int walls = block.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("wall_construction"));
					text.AppendLine("  expansion " + display.GetComponent<ExpansionSignBehaviour>().ExpansionId + " construction: " + tiles + " tiles, " + walls + " wall" + (bar != null && bar.gameObject.activeInHierarchy ? ", progress bar " + Mathf.RoundToInt(bar.transform.Find("Fill").GetComponent<Image>().fillAmount * 100) + "%" : ""));
				}
			}
			if (EditItemView.Instance != null && EditItemView.Instance.Item is WallDecoBlock deco)
			{
				text.AppendLine("  editing: decoration " + ItemName(deco.ItemId) + (deco.IsPlacedInWorld() ? "" : " (new)") + " at " + deco.GridPosition.x + "," + deco.GridPosition.y + ", placement " + (deco.IsItemPlacementValid() ? "valid" : "invalid"));
			}
		}
	}
}
