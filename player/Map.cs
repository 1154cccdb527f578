// The Unity player's part: the world map (WorldMapRegionsController's table of regions, its camera) and the prefabs it and its HUD load by name; what the map shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Belsavel.Game;
using Belsavel.Game.UI;
using Belsavel.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		// The regions' level node places (bottom first) and the level each region's vignette belongs to, by region id.
		private static readonly int[] RegionNodeCounts = { 0, 3, 3, 3, 5 };
		/// <summary>
		/// Both arrays are indexed by region id and must have the same length; the loops start at
		/// 1, so entry 0 is not read here, and e.g. region 4 has 5 node places and its vignette
		/// belongs to level 10.
		/// </summary>
		private static readonly int[] RegionVignetteLevels = { 0, 1, 4, 7, 10 };
		/// <summary>
		/// Height of each built region; node places sit 250 in from its bottom and top edges.
		/// </summary>
		private const float RegionHeight = 1500f;

		// The table's top sits at the map's tablePositionPortrait; a node scrolled to lies centerCompensation below it, in the screen's middle:
		// there the map camera looks, and there the table's rect (its viewport, dragged to scroll) lies.
		private const float CenterCompensation = 2890f;
		/// <summary>
		/// Works out to -2440, 450 above the table rect's centre, which BuildMap places at
		/// -CenterCompensation.
		/// </summary>
		private const float MapCameraY = 450f - CenterCompensation;

		static partial void BuildMap(GameObject worldMap)
		{
			// World height seen at the region width and the screen's aspect, e.g. a 640 by 1136
			// screen gives LEVEL_REGION_WIDTH × 1136 / 640.
			float viewHeight = WorldMapRegionsController.LEVEL_REGION_WIDTH * UnityEngine.Screen.height / UnityEngine.Screen.width;
			Canvas canvas = worldMap.AddComponent<Canvas>();
			canvas.renderMode = RenderMode.WorldSpace;
			// The map camera is found once the scene's objects are live, before the first frame's Start.
			Host.RunOnMainThread(() =>
			{
				// Orthographic size is half viewHeight, and z -1000 sets the camera back from the
				// canvas at z 0; the canvas is given this camera as its world camera.
				Camera camera = GameObject.FindGameObjectWithTag("WorldMapCamera").GetComponent<Camera>();
				camera.orthographicSize = viewHeight / 2f;
				camera.transform.position = new Vector3(0f, MapCameraY, -1000f);
				canvas.worldCamera = camera;
			});

			// The table is one view tall; raising its pivot to (CenterCompensation + viewHeight /
			// 2) / viewHeight moves the rect so that, for any viewHeight, its centre lies at
			// -CenterCompensation and its top at viewHeight / 2 - CenterCompensation. E.g.
			// viewHeight 2000 gives pivot 1.945, top at -1890, centre at -2890.
			GameObject table = RectChild(worldMap, "TableView", new Vector2(WorldMapRegionsController.LEVEL_REGION_WIDTH, viewHeight), Vector2.zero);
			((RectTransform)table.transform).pivot = new Vector2(0.5f, (CenterCompensation + viewHeight / 2f) / viewHeight);
			// Content starts with zero height; ScrollingTable gives it a top pivot so it hangs
			// from the table's top.
			GameObject content = RectChild(table, "Content", new Vector2(WorldMapRegionsController.LEVEL_REGION_WIDTH, 0f), Vector2.zero);
			// The Image gives the viewport a graphic that UI raycasts can hit, so drags on it
			// reach the ScrollRect.
			table.AddComponent<Image>();
			// WorldMapRegionsController gets the table view through its _tableView field, set by
			// field name.
			Serialize(worldMap.AddComponent<WorldMapRegionsController>(), "_tableView", ScrollingTable(table, content));

			// An EventSystem with a StandaloneInputModule so UI raycasts and clicks are handled in
			// this scene.
			new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
		}

		// A vertical table view that a ScrollRect scrolls, its content hanging from the table's top.
		private static VerticalTableView ScrollingTable(GameObject table, GameObject content)
		{
			((RectTransform)content.transform).pivot = new Vector2(0.5f, 1f);
			// Vertical scrolling only, and the table rect itself is the viewport, so the content
			// moves inside the one-view-tall rect.
			ScrollRect scroll = table.AddComponent<ScrollRect>();
			scroll.horizontal = false;
			scroll.content = (RectTransform)content.transform;
			scroll.viewport = (RectTransform)table.transform;
			VerticalTableView tableView = table.AddComponent<VerticalTableView>();
			Serialize(tableView, "_content", content.transform);
			return tableView;
		}

		/// <summary>
		/// Each name is registered with a builder for the prefab loaded under that name, so names
		/// must match what the map's controllers ask for.
		/// </summary>
		static partial void RegisterMapPrefabs()
		{
			RegisterNamedPrefab("WorldMapRootView", BuildWorldMapRootView);
			RegisterNamedPrefab("WorldMapPageEndTail", () => BuildPageEnd<PageTailView>("WorldMapPageEndTail", "NextPageButton", "Next page", 0f));
			// The tail's button sits at the page end's centre; the head's is a quarter of
			// PAGE_HEAD_HEIGHT higher.
			RegisterNamedPrefab("WorldMapPageEndHead", () => BuildPageEnd<PageHeadView>("WorldMapPageEndHead", "PreviousPageButton", "Previous page", WorldMapRegionsController.PAGE_HEAD_HEIGHT / 4f));
			RegisterNamedPrefab("WorldMapEnd", () =>
			{
				GameObject end = RectChild(null, "WorldMapEnd", new Vector2(WorldMapRegionsController.LEVEL_REGION_WIDTH, 400f), Vector2.zero);
				Label(end, "Message", "More levels coming soon");
				return end;
			});
			// Registers regions 1 to 4 under SORTING_LAYER_NAME plus a two-digit id, e.g. id 3
			// adds "03".
			for (int regionId = 1; regionId < RegionNodeCounts.Length; regionId++)
			{
				// Copying the loop variable gives each lambda its own id; a C# for variable is
				// shared by every iteration, so capturing regionId would give each builder the
				// value left after the loop.
				int id = regionId;
				RegisterNamedPrefab(WorldMapRegionsController.SORTING_LAYER_NAME + id.ToString("00"), () => BuildRegion(id));
			}
			// An empty region is only a rect of region size, shifted down half its height so it
			// hangs from the origin like the built regions.
			RegisterNamedPrefab("WorldMapRegion_empty", () => RectChild(null, "WorldMapRegion_empty", new Vector2(WorldMapRegionsController.LEVEL_REGION_WIDTH, WorldMapRegionsController.LEVEL_REGION_HEIGHT), new Vector2(0f, -WorldMapRegionsController.LEVEL_REGION_HEIGHT / 2f)));
			RegisterNamedPrefab(RegionCloudsController.CLOUDS_PREFAB_NAME, () => Picture(null, RegionCloudsController.CLOUDS_PREFAB_NAME, new Vector2(WorldMapRegionsController.LEVEL_REGION_WIDTH, 100f), Vector2.zero, false));
			RegisterNamedPrefab(LevelNodeController.LEVEL_NODE_PREFAB_NAME, BuildLevelNode);
			RegisterNamedPrefab("WORLD_MAP_ACTIVE_NODE", () => new GameObject("WORLD_MAP_ACTIVE_NODE"));
			RegisterNamedPrefab("WORLD_MAP_SCENE_UNLOCK", () => new GameObject("WORLD_MAP_SCENE_UNLOCK"));
			for (int regionId = 1; regionId < RegionNodeCounts.Length; regionId++)
			{
				// One vignette prefab per entry of RegionVignetteLevels; name is declared inside
				// the loop so each lambda captures its own.
				string name = "WorldMapVignette" + RegionVignetteLevels[regionId].ToString("00");
				RegisterNamedPrefab(name, () => new GameObject(name, typeof(SpriteRenderer)));
			}
		}

		// The map's HUD: energy (amount, infinite sign, refill timer, store button), gems (amount, shop button), Facebook connect or inbox, settings.
		private static GameObject BuildWorldMapRootView()
		{
			// Pivot at the bottom-left corner, so the HUD positions below are measured from that
			// corner of the 640 by 1136 root.
			GameObject root = RectChild(null, "WorldMapRootView", new Vector2(640f, 1136f), Vector2.zero);
			((RectTransform)root.transform).pivot = Vector2.zero;
			root.AddComponent<RootView>();
			WorldMapView view = root.AddComponent<WorldMapView>();

			// Each HUD button's click calls the named WorldMapView method through a persistent
			// listener.
			Button energy = HudButton(root, view, "EnergyButton", new Vector2(110f, 1080f), "OnEnergyButtonPressed");
			Serialize(view, "_energyButton", energy);
			// The amount text and the infinite sign share the offset (-40, 0) inside the energy
			// button.
			Serialize(view, "_energyAmountText", HudText(energy.gameObject, "EnergyAmount", new Vector2(-40f, 0f)));
			Serialize(view, "_infiniteEnergyImage", Picture(energy.gameObject, "InfiniteEnergy", new Vector2(40f, 40f), new Vector2(-40f, 0f), false));
			Serialize(view, "_timerText", HudText(root, "EnergyTimer", new Vector2(110f, 1030f)));
			Button currency = HudButton(root, view, "CurrencyButton", new Vector2(530f, 1080f), "OnCurrencyButtonPressed");
			Serialize(view, "_currencyButton", currency);
			Serialize(view, "_currencyAmountText", HudText(currency.gameObject, "CurrencyAmount", new Vector2(-40f, 0f)));

			// The connect and inbox buttons share the spot (80, 120); the view gets each through
			// its own field.
			Button facebook = HudButton(root, view, "FacebookButton", new Vector2(80f, 120f), "OnFacebookButtonPressed");
			Label(facebook.gameObject, "Label", "Connect");
			Serialize(view, "_fbConnectGameObject", facebook.gameObject);
			Button inbox = HudButton(root, view, "InboxButton", new Vector2(80f, 120f), "OnInboxButtonPressed");
			Serialize(view, "_inboxGameObject", inbox.gameObject);
			GameObject inboxCount = Picture(inbox.gameObject, "InboxCount", new Vector2(40f, 40f), new Vector2(40f, 40f), false);
			Serialize(view, "_inboxCountGameObject", inboxCount);
			Serialize(view, "_inboxCount", HudText(inboxCount, "Count", Vector2.zero));

			GameObject settings = Picture(root, "SettingsButton", new Vector2(100f, 100f), new Vector2(560f, 120f), true);
			// The settings button calls its own SettingsButtonController rather than the view.
			Host.AddPersistentListener(settings.AddComponent<Button>().onClick, settings.AddComponent<SettingsButtonController>(), "PressedSettingsButton");
			view.questSliderHolder = RectChild(root, "QuestSliderHolder", new Vector2(200f, 400f), new Vector2(80f, 600f));
			return root;
		}

		/// <summary>
		/// A 160 by 70 picture that takes raycasts, with a Button whose click calls method on view.
		/// </summary>
		private static Button HudButton(GameObject root, WorldMapView view, string name, Vector2 position, string method)
		{
			Button button = Picture(root, name, new Vector2(160f, 70f), position, true).AddComponent<Button>();
			Host.AddPersistentListener(button.onClick, view, method);
			return button;
		}

		private static FontController HudText(GameObject parent, string name, Vector2 position)
		{
			// The text takes no raycasts, so taps on it reach the picture and button beneath; the
			// FontController on the same object is returned because the view's fields take it.
			Text text = RectChild(parent, name, new Vector2(100f, 40f), position).AddComponent<Text>();
			text.raycastTarget = false;
			return text.gameObject.AddComponent<FontController>();
		}

		// A page end: its button leads to the page the controller set it up for.
		private static GameObject BuildPageEnd<T>(string name, string buttonName, string text, float buttonY) where T : PageEndView
		{
			// Region wide and PAGE_HEAD_HEIGHT tall, shifted down half its height so its top is at
			// the origin.
			GameObject end = RectChild(null, name, new Vector2(WorldMapRegionsController.LEVEL_REGION_WIDTH, WorldMapRegionsController.PAGE_HEAD_HEIGHT), new Vector2(0f, -WorldMapRegionsController.PAGE_HEAD_HEIGHT / 2f));
			T view = end.AddComponent<T>();
			GameObject button = Picture(end, buttonName, new Vector2(300f, 300f), new Vector2(0f, buttonY), true);
			Label(button, "Label", text);
			// Both page ends call OnPageEndTapped; T decides whether it is the head or the tail
			// view.
			Host.AddPersistentListener(button.AddComponent<Button>().onClick, view, "OnPageEndTapped");
			return end;
		}

		// A region: level node places tagged WorldMapLevelNode from the bottom up, zigzagging, and a vignette beside the first ones.
		private static GameObject BuildRegion(int regionId)
		{
			float height = RegionHeight;
			int count = RegionNodeCounts[regionId];
			GameObject region = RectChild(null, WorldMapRegionsController.SORTING_LAYER_NAME + regionId.ToString("00"), new Vector2(WorldMapRegionsController.LEVEL_REGION_WIDTH, height), new Vector2(0f, -height / 2f));
			for (int i = 0; i < count; i++)
			{
				// Node places alternate x -200 and 200 and are spread evenly from 250 above the
				// bottom to 250 below the top: with height 1500 and 3 nodes, y = -500, 0, 500;
				// with 5 nodes the step is 1000 / 4 = 250, giving -500, -250, 0, 250, 500.
				GameObject node = RectChild(region, "LevelNode" + (i + 1), new Vector2(150f, 150f), new Vector2(i % 2 == 0 ? -200f : 200f, -height / 2f + 250f + i * (height - 500f) / (count - 1)));
				// The tag marks these objects as the region's level node places.
				node.tag = WorldMapRegionsController.LEVEL_NODE_TAG;
			}
			// The vignette sits at x 300, a quarter of the height below the region's centre, y
			// -375.
			GameObject vignette = RectChild(region, "Vignette", new Vector2(300f, 200f), new Vector2(300f, -height / 4f));
			vignette.tag = WorldMapRegionsController.LEVEL_VIGNETTE_TAG;
			WorldMapVignetteController controller = vignette.AddComponent<WorldMapVignetteController>();
			controller.levelId = RegionVignetteLevels[regionId];
			controller._animationPlaceholders = new List<SpriteRenderer> { Child(vignette, "Placeholder").AddComponent<SpriteRenderer>() };
			GameObject bubble = RectChild(vignette, "SpeechBubble", new Vector2(300f, 100f), new Vector2(0f, 200f));
			WorldMapSpeechBubble speechBubble = bubble.AddComponent<WorldMapSpeechBubble>();
			speechBubble.bubbleImage = bubble.AddComponent<Image>();
			// The bubble takes no raycasts; the invisible 300 by 200 button covering the vignette
			// is what takes taps on it.
			speechBubble.bubbleImage.raycastTarget = false;
			speechBubble.bubbleText = HudText(bubble, "Text", Vector2.zero);
			speechBubble.canvas = bubble.AddComponent<Canvas>();
			controller.speechBubble1 = speechBubble;
			GameObject invisible = Picture(vignette, "InvisibleButton", new Vector2(300f, 200f), Vector2.zero, true);
			controller.invisibleButton = invisible.AddComponent<Button>();
			return region;
		}

		// A level node: its number, three stars, a lock, and the button that taps it.
		private static GameObject BuildLevelNode()
		{
			GameObject node = Picture(null, LevelNodeController.LEVEL_NODE_PREFAB_NAME, new Vector2(150f, 150f), Vector2.zero, true);
			LevelNodeView view = node.AddComponent<LevelNodeView>();
			// Starts empty; the view fills the number through _levelNumberText.
			Text number = Label(node, "LevelNumber", "");
			number.raycastTarget = false;
			Serialize(view, "_levelNumberText", number);
			// Range 1 to 3 gives stars at x -50, 0 and 50, all at y -60.
			Serialize(view, "_stars", Enumerable.Range(1, 3).Select(i => Picture(node, "Star" + i, new Vector2(40f, 40f), new Vector2(-50f + (i - 1) * 50f, -60f), false)).ToArray());
			Serialize(view, "_lockedObject", Picture(node, "Locked", new Vector2(60f, 60f), Vector2.zero, false));
			Serialize(view, "_button", node.AddComponent<Button>());
			return node;
		}

		/// <summary>
		/// A null parent leaves the object at the scene root; size and position are set after
		/// parenting, so both are relative to the parent.
		/// </summary>
		private static GameObject RectChild(GameObject parent, string name, Vector2 size, Vector2 position)
		{
			GameObject child = new GameObject(name, typeof(RectTransform));
			RectTransform rect = (RectTransform)child.transform;
			if (parent != null)
			{
				rect.SetParent(parent.transform, false);
			}
			rect.sizeDelta = size;
			rect.localPosition = new Vector3(position.x, position.y, 0f);
			return child;
		}

		private static GameObject Picture(GameObject parent, string name, Vector2 size, Vector2 position, bool raycastTarget)
		{
			GameObject child = RectChild(parent, name, size, position);
			child.AddComponent<Image>().raycastTarget = raycastTarget;
			return child;
		}
	}

	public static partial class Screen
	{
		// The map's HUD values, then the shown page's cells top to bottom: each region's level nodes with their stars or lock and their screen point (where to touch).
		static partial void LookMap(StringBuilder text)
		{
			// The HUD line appears only when a WorldMapView is active in the hierarchy.
			WorldMapView hud = UnityEngine.Object.FindObjectOfType<WorldMapView>();
			if (hud != null && hud.gameObject.activeInHierarchy)
			{
				text.AppendLine("map HUD: energy " + HudText(hud, "EnergyAmount") + (Shown(hud, "InfiniteEnergy") ? " (infinite)" : "") + ", timer " + HudText(hud, "EnergyTimer") + ", gems " + HudText(hud, "CurrencyAmount"));
			}
			WorldMapRegionsController map = UnityEngine.Object.FindObjectOfType<WorldMapRegionsController>();
			// The camera comes from the map canvas, which the deferred step in BuildMap sets;
			// until then it is null and the map part is skipped.
			Camera camera = map != null ? map.GetComponent<Canvas>().worldCamera : null;
			if (camera == null || !map.gameObject.activeInHierarchy)
			{
				return;
			}
			// Child 0 of the table view's object is the content, because BuildMap creates the
			// content first under the table.
			Transform content = map.GetComponentInChildren<VerticalTableView>().transform.GetChild(0);
			// The page id comes from the first WorldMapNode's level, or level 0 when there is
			// none.
			text.AppendLine("map page " + map.GetLevelPageId(map.GetComponentsInChildren<WorldMapNode>().Select(n => n.levelId).DefaultIfEmpty(0).First()) + ":");
			for (int i = 0; i < content.childCount; i++)
			{
				Transform cell = content.GetChild(i);
				if (!cell.gameObject.activeInHierarchy || cell.childCount == 0)
				{
					continue;
				}
				// The last child of each cell is taken as its loaded prefab; inactive or empty
				// cells are skipped.
				Transform loaded = cell.GetChild(cell.childCount - 1);
				PageEndView end = loaded.GetComponent<PageEndView>();
				// A page end also gets its target page and its button's screen point, where a
				// touch changes page.
				text.AppendLine("  " + loaded.name + (end != null ? " to page " + end.OtherPageId + " at " + Point(camera, loaded.GetComponentInChildren<Button>().transform) : ""));
				// Reversed, so with node places built bottom first the list reads top down like
				// the screen.
				foreach (WorldMapNode node in loaded.GetComponentsInChildren<WorldMapNode>().Reverse())
				{
					// Shows nothing when no node controller is attached, otherwise the stars when
					// unlocked or "locked".
					text.AppendLine("    level " + node.levelId + ": " + (node.nodeController == null ? "" : node.nodeController.IsUnlocked ? node.nodeController.Stars + " stars" : "locked") + " at " + Point(camera, node.transform));
				}
				foreach (WorldMapVignetteController vignette in loaded.GetComponentsInChildren<WorldMapVignetteController>())
				{
					// The bubble's text is the first non-empty Text under the vignette.
					Text bubble = vignette.GetComponentsInChildren<Text>().FirstOrDefault(t => !string.IsNullOrEmpty(t.text));
					text.AppendLine("    vignette of level " + vignette.levelId + ": " + (vignette.Unlocked ? "unlocked" : "locked") + (bubble != null ? " saying \"" + bubble.text + "\"" : ""));
				}
				RegionCloudsController clouds = loaded.GetComponent<RegionCloudsController>();
				// StartsWith also matches an instantiated copy, whose name gets "(Clone)"
				// appended.
				if (clouds != null && clouds.GetComponentsInChildren<Image>().Any(i => i.name.StartsWith(RegionCloudsController.CLOUDS_PREFAB_NAME)))
				{
					text.AppendLine("    clouds over the rest");
				}
			}
		}

		private static string HudText(WorldMapView hud, string name)
		{
			// Inactive labels are included so a hidden label is found and shown as "-", the same
			// as a missing one.
			Text label = hud.GetComponentsInChildren<Text>(true).FirstOrDefault(t => t.name == name);
			return label == null || !label.gameObject.activeInHierarchy ? "-" : "\"" + label.text + "\"";
		}

		private static bool Shown(WorldMapView hud, string name)
		{
			// Inactive objects are searched too, and a match counts only when it is active in the
			// hierarchy.
			return hud.GetComponentsInChildren<Transform>(true).Any(t => t.name == name && t.gameObject.activeInHierarchy);
		}

		private static string Point(Camera camera, Transform transform)
		{
			// The point is rounded to whole pixels; anything outside the screen rectangle is
			// marked, e.g. x -20 gives "(off screen)".
			Vector3 point = camera.WorldToScreenPoint(transform.position);
			bool shown = point.x >= 0 && point.x <= UnityEngine.Screen.width && point.y >= 0 && point.y <= UnityEngine.Screen.height;
			return Math.Round(point.x) + " " + Math.Round(point.y) + (shown ? "" : " (off screen)");
		}
	}
}
