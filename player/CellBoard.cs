// The Unity player's part: the city-builder's scene ("CellBoard", chosen with --scene CellBoard), its models, prefabs, item models and animators, as its code looks them up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Belsavel.CameraTools;
using Belsavel.CellBoard;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Crafting;
using Belsavel.Expansion;
using Belsavel.GameModes;
using Belsavel.InputHandling;
using Belsavel.Items;
using Belsavel.Market;
using Belsavel.UI;
using Belsavel.Currency;
using TypeReferences;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		public const string CellBoardScene = "CellBoard";

		// The models loaded by name (items as item_<id> or their prefabName, the construction tiles, the CTAs of CTAInfo): blank, with the components their kind needs. The other parts add theirs here.
		internal static readonly Dictionary<string, Type[]> ItemModels = new Dictionary<string, Type[]>
		{
			{ "item_1", new Type[0] }, { "item_2", new Type[0] }, { "item_3", new Type[0] }, { "item_4", new Type[0] }, { "item_5", new Type[0] },
			{ "item_6", new Type[0] }, { "item_7", new Type[0] }, { "item_10", new Type[0] }, { "item_11", new Type[0] }, { "item_50", new Type[0] },
			{ "item_101", new[] { typeof(GroundBlock), typeof(BoxCollider), typeof(TappableObject) } },
			{ "item_102", new[] { typeof(GroundBlock), typeof(BoxCollider), typeof(TappableObject) } },
			{ "item_201", new[] { typeof(WallBlock), typeof(BoxCollider), typeof(TappableObject) } },
			{ "item_202", new[] { typeof(WallBlock), typeof(BoxCollider), typeof(TappableObject) } },
			{ "item_301", new Type[0] }, { "item_302", new Type[0] },
			{ "tile_construction", new Type[0] }, { "wall_construction", new Type[0] }, { AppCell.kBuildingStatePrefabName, new Type[0] },
			{ "cta_harvest", new Type[0] }, { "cta_collect", new Type[0] }
		};

		private static bool _cellBoard;

		private static void RegisterCellBoard(Options options)
		{
			// Set once at registration and read by AddCellBoardModels, so the city-builder's
			// models load only when options.Scene names this scene.
			_cellBoard = options.Scene == CellBoardScene;
			// Only the scene builder is registered here; BuildCellBoardScene runs later, when the
			// host builds the scene by this name.
			Host.RegisterScene(CellBoardScene, BuildCellBoardScene);
			RegisterCellBoardWorld();
			foreach (KeyValuePair<string, Type[]> model in ItemModels)
			{
				// Each iteration has its own model variable, so every factory builds a new
				// GameObject with its own name and component list, e.g. item_101 gets GroundBlock,
				// BoxCollider and TappableObject.
				RegisterNamedPrefab(model.Key, () => new GameObject(model.Key, model.Value));
			}
			RegisterCellBoardAnimators();
			// Runs after the loop, so its tagged ground and wall models for item_101, item_102,
			// item_201 and item_202 are the ones registered last under those names.
			RegisterCellBoardEdit();
		}

		// The city-builder's game context models, only when its scene is chosen (its item list reads "Items" as city-builder items).
		private static void AddCellBoardModels(GameObject loader)
		{
			// Another scene leaves the loader untouched, so none of these model keys are added.
			if (!_cellBoard)
			{
				return;
			}
			Model<SharedBoard>(loader, "Board", CacheDataType.User);
			// Both this list and ItemList read the same "Items" data; ItemName below looks names
			// up through CellBoardItemList.Instance.
			Model<CellBoardItemList>(loader, "Items", CacheDataType.System);
			Model<ItemList>(loader, "Items", CacheDataType.System);
			Model<SharedExpansionList>(loader, "Expansions", CacheDataType.System);
			Model<BoardStorageTypeMap>(loader, "StorageTypes", CacheDataType.System);
			Model<CTAInfo>(loader, "CTAInfo", CacheDataType.System);
			Model<CraftList>(loader, "Crafts", CacheDataType.System);
			Model<CategorySlotList>(loader, "CategorySlots", CacheDataType.System);
			// The grant schedules and order board, then the loot lists, join the base models on
			// the same loader.
			AddCellBoardCraftModels(loader);
			AddCellBoardLootModels(loader);
		}

		private static void BuildCellBoardScene()
		{
			BuildCellBoardCamera();
			// The camera's PhysicsRaycaster only delivers pointer events to colliders when an
			// EventSystem is in the scene.
			new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));

			GameObject singletons = new GameObject("Singletons");
			Child(singletons, "TouchInput").AddComponent<TouchInput>();
			Child(singletons, "GameModeManager").AddComponent<GameModeManager>();
			Child(singletons, "SelectionManager").AddComponent<SelectionManager>();
			Child(singletons, "CurrencyManager").AddComponent<CurrencyManager>();
			Child(singletons, "ItemUpgradeManager").AddComponent<ItemUpgradeManager>();
			Child(singletons, "IngredientList").AddComponent<IngredientList>();
			Child(singletons, "CellRegistry").AddComponent<CellRegistry>();
			Child(singletons, "BoardStorageManager").AddComponent<BoardStorageManager>();
			// Builds the loot manager and reward manager under the same Singletons object.
			BuildCellBoardLoot(singletons);

			GameObject board = new GameObject("Board");
			// Components added to an inactive object get their Awake only when it is activated, so
			// BoardManager and its features wake after every field below and BuildCellBoardWorld's
			// pieces are set.
			board.SetActive(false);
			BoardManager manager = board.AddComponent<BoardManager>();
			// Each cell is built from BuildCellPrefab's template, whose cell component is AppCell;
			// the message and grid types are handed over as type references.
			Serialize(manager, "_cellPrefab", Host.BuildPrefab(BuildCellPrefab));
			manager.cellMessageType = new ClassTypeReference(typeof(AppCellMessage));
			manager.gridTypeRef = new ClassTypeReference(typeof(BoardGrid));
			// The cast turns the int from GetMask into a LayerMask, so adjacency checks see only
			// the Cell layer.
			Serialize(manager, "_adjacencyCheckLayers", (LayerMask)LayerMask.GetMask(Cell.kCellLayerName));
			// The slot template's GridSlotHighlight is what LookCellBoard later reads back for the
			// grid highlight line.
			Child(board, "Grid").AddComponent<GridSlotView>().slotPrefab = Host.BuildPrefab(BuildGridSlotPrefab).GetComponent<GridSlotHighlight>();
			BoardExpansionFeature expansions = Child(board, "Expansions").AddComponent<BoardExpansionFeature>();
			expansions.featureModelType = new ClassTypeReference(typeof(AppBoardExpansionFeatureModel));
			// The expansion template carries its own sign template, built in BuildExpansionPrefab.
			expansions.expansionWrapperPrefab = Host.BuildPrefab(BuildExpansionPrefab).GetComponent<ExpansionBehaviour>();
			Child(board, "Ground").AddComponent<BoardGround>();
			GameObject walls = Child(board, "Walls");
			BoardWallFeature wallFeature = walls.AddComponent<BoardWallFeature>();
			// The decoration grid shares the Walls object with the wall feature it is handed to.
			wallFeature.wallDecoGrid = walls.AddComponent<WallDecoGrid>();
			wallFeature.wallDecoPrefab = Host.BuildPrefab(BuildWallDecoPrefab);
			BoardPathfinder pathfinder = Child(board, "Pathfinder").AddComponent<BoardPathfinder>();
			// BuildCellBoardWorld overwrites this mask with the Cell and Pathfinder layers, so
			// this value holds only until the next line runs.
			pathfinder.pathfindingLayers = LayerMask.GetMask(Cell.kCellLayerName);
			BuildCellBoardWorld(singletons, board, pathfinder);
			// Activation comes before the canvases are built.
			board.SetActive(true);

			BuildCellBoardCanvas();
			BuildCellBoardEditCanvas();
		}

		// The city-builder's screens: the build menu (categories, then their items) and the edit mode's menu over the item being placed or moved.
		private static void BuildCellBoardCanvas()
		{
			GameObject canvas = new GameObject("CellBoardCanvas", typeof(RectTransform));
			canvas.AddComponent<Canvas>();
			canvas.AddComponent<ViewManager>();
			GameObject buildMenu = Ui(canvas, "BuildMenu");
			BuildMenuView build = buildMenu.AddComponent<BuildMenuView>();
			build.categoriesHolder = Ui(buildMenu, "Categories").transform;
			build.itemsHolder = Ui(buildMenu, "Items").transform;
			build.groundCategory = 3;
			build.wallCategory = 4;
			build.wallDecoCategory = 5;
			build.categoryButtonPrefab = Host.BuildPrefab(() => MenuButton("CategoryButton")).GetComponent<UnityEngine.UI.Button>();
			build.itemButtonPrefab = Host.BuildPrefab(() => MenuButton("ItemButton")).GetComponent<UnityEngine.UI.Button>();
			GameObject storageMenu = Ui(canvas, "StorageMenu");
			StorageView storage = storageMenu.AddComponent<StorageView>();
			storage.itemsHolder = Ui(storageMenu, "Items").transform;
			storage.discardButtonPrefab = Host.BuildPrefab(() => MenuButton("DiscardButton")).GetComponent<UnityEngine.UI.Button>();
			GameObject speedUp = Ui(canvas, "SpeedUpMenu");
			// This view sits on the canvas and is handed its panel, whereas BuildMenuView and
			// StorageView sit on their own menu objects; CellUpgradeView and EditItemView below
			// follow the same pattern as this one.
			BuildingSpeedUpView speedUpView = canvas.AddComponent<BuildingSpeedUpView>();
			speedUpView.panel = speedUp;
			speedUpView.timerText = Ui(speedUp, "Timer").AddComponent<UnityEngine.UI.Text>();
			speedUpView.costText = Ui(speedUp, "Cost").AddComponent<UnityEngine.UI.Text>();
			Press(speedUp, "SpeedUpButton", "Speed up", speedUpView, "SpeedUp");
			Press(speedUp, "CloseButton", "Close", speedUpView, "Hide");
			GameObject upgrade = Ui(canvas, "UpgradeMenu");
			CellUpgradeView upgradeView = canvas.AddComponent<CellUpgradeView>();
			upgradeView.panel = upgrade;
			upgradeView.descriptionText = Ui(upgrade, "Upgrade").AddComponent<UnityEngine.UI.Text>();
			// Only the upgrade view keeps the buttons that Press returns.
			upgradeView.buyAllButton = Press(upgrade, "BuyAllButton", "Buy all", upgradeView, "BuyAll");
			upgradeView.upgradeButton = Press(upgrade, "UpgradeButton", "Upgrade", upgradeView, "Upgrade");
			GameObject editMenu = Ui(canvas, "EditMenu");
			EditItemView edit = canvas.AddComponent<EditItemView>();
			edit.menu = editMenu;
			Press(editMenu, "PlaceButton", "Place", edit, "Place");
			Press(editMenu, "RotateButton", "Rotate", edit, "Rotate");
			Press(editMenu, "StoreButton", "Store", edit, "Store");
			Press(editMenu, "SellButton", "Sell", edit, "Sell");
			Press(editMenu, "CancelButton", "Cancel", edit, "Cancel");
			// The craft menu and order board go on this same canvas.
			BuildCellBoardCraftMenus(canvas);
		}

		private static GameObject MenuButton(string name)
		{
			// The button is built with no parent; its Label child's Text is what LookCellBoard
			// prints for each menu button.
			GameObject button = Ui(null, name);
			Ui(button, "Label").AddComponent<UnityEngine.UI.Text>();
			button.AddComponent<UnityEngine.UI.Button>();
			return button;
		}

		// The cell wrapper: Cell on a box collider, its pivot holding the item (CellItem loads the model under it), tap, drag, select and rotate input.
		private static GameObject BuildCellPrefab()
		{
			GameObject wrapper = new GameObject("Cell");
			wrapper.AddComponent<BoxCollider>();
			// The cell is typed as Cell, but the component is AppCell; pivot and item are set on
			// it so the item model hangs under pivot.
			Cell cell = wrapper.AddComponent<AppCell>();
			GameObject pivot = Child(wrapper, "pivot");
			cell.pivot = pivot.transform;
			cell.item = Child(pivot, "item").AddComponent<CellItem>();
			wrapper.AddComponent<TappableObject>();
			wrapper.AddComponent<SelectableObject>();
			wrapper.AddComponent<DraggableObject>();
			wrapper.AddComponent<RotatableCell>();
			wrapper.AddComponent<CellEventManager>();
			Serialize(cell, "_positionFinderType", new ClassTypeReference());
			return wrapper;
		}

		// A grid slot's highlight: its frame and its body, shown in the placement's colour.
		private static GameObject BuildGridSlotPrefab()
		{
			GameObject slot = new GameObject("GridSlot");
			GridSlotHighlight highlight = slot.AddComponent<GridSlotHighlight>();
			highlight.frame = Child(slot, "Frame").AddComponent<MeshRenderer>();
			highlight.body = Child(slot, "Body").AddComponent<SpriteRenderer>();
			// The body starts hidden; LookCellBoard lists only slots whose body is activeSelf, so
			// untouched slots never appear in its highlight line.
			highlight.body.gameObject.SetActive(false);
			return slot;
		}

		private static GameObject BuildWallDecoPrefab()
		{
			GameObject wrapper = new GameObject("WallDeco");
			BoxCollider collider = wrapper.AddComponent<BoxCollider>();
			// The wall's collider spans heights 0 to 2 at z −0.5; this box, centred at 2.5 with
			// height 1, spans 2 to 3 at the same z, so the decoration sits right above the wall.
			collider.center = new Vector3(0f, 2.5f, -0.5f);
			collider.size = new Vector3(0.4f, 1f, 0.4f);
			wrapper.AddComponent<TappableObject>();
			wrapper.AddComponent<DraggableObject>();
			wrapper.AddComponent<WallDecoEventManager>();
			return wrapper;
		}

		private static GameObject BuildExpansionPrefab()
		{
			GameObject wrapper = new GameObject("Expansion");
			ExpansionBehaviour expansion = wrapper.AddComponent<ExpansionBehaviour>();
			// The sign gets its own template, which the expansion template references through its
			// ExpansionSignBehaviour.
			GameObject sign = Host.BuildPrefab(BuildExpansionSignPrefab);
			Serialize(expansion, "_expansionSignWrapperPrefab", sign.GetComponent<ExpansionSignBehaviour>());
			return wrapper;
		}

		// The controllers the code loads by name from Resources, with the states and parameters their code uses.
		private static void RegisterCellBoardAnimators()
		{
			RuntimeAnimatorController building = new RuntimeAnimatorController { name = "CellBuildingStateMachine" };
			Host.AddAnimatorState(building, "Loading");
			Host.AddAnimatorState(building, "Building", ScriptableObject.CreateInstance<CellBuildingTimerState>());
			Host.AddAnimatorState(building, "Built");
			// Loading moves to Building on BuildingLoadDone, and Building moves to Built on
			// BuildingTimerFinished; Built has no way out.
			Host.AddAnimatorTransition(building, "Loading", "Building", "BuildingLoadDone", true);
			Host.AddAnimatorTransition(building, "Building", "Built", "BuildingTimerFinished", true);
			// The controller is registered under its own name, the name the building code asks
			// for.
			Host.RegisterAsset(building.name, building);

			RuntimeAnimatorController craft = new RuntimeAnimatorController { name = "CraftStateMachine" };
			Host.AddAnimatorState(craft, "Idle");
			Host.AddAnimatorState(craft, "Crafting", ScriptableObject.CreateInstance<CraftCraftingState>());
			// Each CTA behaviour's ctaStateName matches the state it is attached to, so CTAInfo
			// can pick the model for that state.
			Host.AddAnimatorState(craft, "ReadyToHarvest", CallToAction("ReadyToHarvest"));
			Host.AddAnimatorState(craft, "ReadyToCollect", CallToAction("ReadyToCollect"));
			AddCraftTransitions(craft);
			Host.RegisterAsset(craft.name, craft);

			RuntimeAnimatorController expansion = new RuntimeAnimatorController { name = "ExpansionStateMachine" };
			Host.AddAnimatorState(expansion, "Idle");
			Host.AddAnimatorState(expansion, "Expanding", ScriptableObject.CreateInstance<ExpansionExpandingState>());
			Host.AddAnimatorState(expansion, "Cleanup", ScriptableObject.CreateInstance<ExpansionCleanupState>());
			Host.AddAnimatorTransition(expansion, "Idle", "Expanding", "ExpansionUnlocked", true);
			Host.AddAnimatorTransition(expansion, "Expanding", "Cleanup", "ExpansionTimerFinished", true);
			// Cleanup has no outgoing transition here, so an expansion stays there once its timer
			// has finished.
			Host.RegisterAsset(expansion.name, expansion);
		}
	}

	public static partial class Screen
	{
		// The city-builder's board: each cell (item, grid position, rotation, state), the storage and the currencies.
		static partial void LookCellBoard(StringBuilder text)
		{
			// The body relies on SharedBoard.Instance and CellRegistry.Instance, so nothing is
			// written outside this scene or before both exist.
			if (Host.CurrentScene != Scenes.CellBoardScene || !SharedBoard.IsInstantiated() || UnityEngine.Object.FindObjectOfType<CellRegistry>() == null)
			{
				return;
			}
			SharedBoard board = SharedBoard.Instance;
			// The FAVORPOINTS currency is printed as gems.
			text.AppendLine("cell board: " + board.Description + ", cash " + CurrencyManager.Instance.CurrencyAmount(CurrencyManager.CurrencyType.CASH) + ", gems " + CurrencyManager.Instance.CurrencyAmount(CurrencyManager.CurrencyType.FAVORPOINTS));
			// Besides real nulls, c != null also drops destroyed cells, since Unity's equality
			// treats them as null; ordering by CellId keeps the lines stable between looks.
			foreach (Cell cell in CellRegistry.Instance.Cells.Where(c => c != null).OrderBy(c => c.CellId))
			{
				// This is the screen point of the collider's centre, rounded: for example 312.6,
				// 480.2 is printed as "touch 313 480".
				Vector2 screen = Camera.main.WorldToScreenPoint(cell.GetComponent<BoxCollider>().bounds.center);
				text.AppendLine("  cell " + cell.CellId + ": " + cell.item.Name + " (item " + cell.ItemId + ") at " + cell.GridPosition.x + "," + cell.GridPosition.y
					+ " rotation " + cell.GridRotation + ", " + CellState(cell) + ", touch " + Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(screen.y));
			}
			List<string> storage = new List<string>();
			// Only items with a positive count are listed, in item id order; with none, the line
			// says "empty".
			foreach (KeyValuePair<int, UserItemMessage> item in board.UserItems.data.Where(i => i.Value.count > 0).OrderBy(i => i.Key))
			{
				storage.Add(item.Value.count + "x " + ItemName(item.Key));
			}
			BoardStorageManager storageManager = BoardStorageManager.Instance;
			// Only storage types 1 and 2 are reported, each as space used of capacity, for example
			// "type 1 3 of 10".
			string capacities = string.Join(", ", new[] { 1, 2 }.Select(type => "type " + type + " " + storageManager.GetCurrentSpaceUsedForType(type) + " of " + storageManager.GetCapacityForType(type)));
			text.AppendLine("  storage: " + (storage.Count > 0 ? string.Join(", ", storage) : "empty") + " (" + capacities + ")");
			// Only discard buttons that are active in the hierarchy are listed, each with its
			// label text.
			foreach (Button discard in UnityEngine.Object.FindObjectsOfType<StorageView>().SelectMany(m => m.itemsHolder.GetComponentsInChildren<Button>()).Where(b => b.gameObject.activeInHierarchy))
			{
				text.AppendLine("  storage " + discard.name + ": " + discard.GetComponentInChildren<Text>().text);
			}
			// Ground is grouped by expansion id; a key of 0 or below gets no "of expansion" part.
			// Each group then counts tiles by id, for example "ground of expansion 2: 4x item
			// 101".
			foreach (IGrouping<int, GroundBlock> block in UnityEngine.Object.FindObjectsOfType<GroundBlock>().GroupBy(g => g.ExpansionId).OrderBy(g => g.Key))
			{
				text.AppendLine("  ground" + (block.Key > 0 ? " of expansion " + block.Key : "") + ": " + string.Join(", ", block.GroupBy(g => g.TileID).OrderBy(g => g.Key).Select(g => g.Count() + "x " + ItemName(g.Key))));
			}
			// Walls are sorted by orientation, then by x+z along the edge, so their order does not
			// depend on the order the scene returns them in.
			foreach (WallBlock wall in UnityEngine.Object.FindObjectsOfType<WallBlock>().OrderBy(w => w.Orientation).ThenBy(w => w.transform.position.x + w.transform.position.z))
			{
				text.AppendLine("  wall " + wall.Orientation + " at " + Mathf.RoundToInt(wall.transform.position.x) + "," + Mathf.RoundToInt(wall.transform.position.z) + ": " + ItemName(wall.TileId)
					+ (wall.decorBlock != null ? " with " + ItemName(wall.decorBlock.ItemId) : ""));
			}
			foreach (IExpansionMessage expansion in SharedExpansionList.Instance.Expansions.Cast<IExpansionMessage>().OrderBy(e => e.BaseExpansion.expansionId))
			{
				UserExpansionMessage user = board.UserExpansion(expansion.BaseExpansion.expansionId);
				IntRect rect = expansion.BaseExpansion.IntBoundingRect;
				// A sign counts as shown when its parent's name starts with "Expansion" and sits
				// at the expansion's Center; Unity's Vector3 == allows a tiny tolerance.
				bool sign = UnityEngine.Object.FindObjectsOfType<ExpansionSignBehaviour>().Any(e => e.transform.parent.name.StartsWith("Expansion") && e.transform.parent.localPosition == expansion.BaseExpansion.Center);
				// An expansion with no user record prints "not started"; otherwise its state name
				// is printed in lower case.
				text.AppendLine("  expansion " + expansion.BaseExpansion.expansionId + " (" + rect.x + "," + rect.y + " " + rect.width + "x" + rect.height + "): " + (user == null ? "not started" : user.ExpansionState.ToString().ToLowerInvariant()) + (sign ? ", sign shown" : ""));
			}
			LookCellBoardCraft(text);
			IntRect bounds = board.BoundingRect;
			text.AppendLine("  bounds " + bounds.x + "," + bounds.y + " " + bounds.width + "x" + bounds.height);
			LookCellBoardEdit(text);
			foreach (Button item in UnityEngine.Object.FindObjectsOfType<BuildMenuView>().SelectMany(m => m.itemsHolder.GetComponentsInChildren<Button>()).Where(b => b.gameObject.activeInHierarchy))
			{
				text.AppendLine("  market " + item.name + ": " + item.GetComponentInChildren<Text>().text);
			}
			// This line appears only while the edited item is a cell; "(new)" marks one not yet
			// placed in the world.
			if (EditItemView.Instance != null && EditItemView.Instance.Item is Cell edited)
			{
				text.AppendLine("  editing: cell " + edited.CellId + (edited.IsPlacedInWorld() ? "" : " (new)") + " at " + edited.GridPosition.x + "," + edited.GridPosition.y + " rotation " + edited.GridRotation
					+ ", placement " + (edited.IsItemPlacementValid() ? "valid" : "invalid"));
			}
			// Active highlights are sorted by x, then z; a body whose colour is exactly
			// Color.green prints "green", and any other colour prints "red".
			List<string> highlights = UnityEngine.Object.FindObjectsOfType<GridSlotHighlight>().Where(h => h.body.gameObject.activeSelf).OrderBy(h => h.transform.localPosition.x).ThenBy(h => h.transform.localPosition.z)
				.Select(h => Mathf.RoundToInt(h.transform.localPosition.x) + "," + Mathf.RoundToInt(h.transform.localPosition.z) + (h.body.color == Color.green ? " green" : " red")).ToList();
			if (highlights.Count > 0)
			{
				text.AppendLine("  grid highlight: " + string.Join(", ", highlights));
			}
			if (SelectionManager.Instance.Selected != null)
			{
				// This prints the cell id when the selection target has a Cell, and otherwise the
				// selected object's name.
				Cell selected = SelectionManager.Instance.Selected.SelectionTarget.GetComponent<Cell>();
				text.AppendLine("  selected: " + (selected != null ? "cell " + selected.CellId : SelectionManager.Instance.Selected.name));
			}
			// The camera, meshes and walkers come next, and the doobers come last.
			LookCellBoardWorld(text);
			LookCellBoardDoobers(text);
		}

		private static string ItemName(int itemId)
		{
			// An id missing from CellBoardItemList falls back to text like "item 7", so the lines
			// still print.
			ICellBoardItemMessage item = CellBoardItemList.Instance.LoadById(itemId);
			return item != null ? item.BaseItem.name : "item " + itemId;
		}

		private static string CellState(Cell cell)
		{
			if (cell.IsBeingBuilt())
			{
				// The seconds are startTime minus now: for example, a startTime of 1000 with Now
				// at 940 prints "building 60 s".
				return "building " + (cell.CellInfo.BaseCell.startTime - TimeUtils.Now) + " s";
			}
			// A cell that is not being built is "ready" when fully built, and "in preparation"
			// otherwise.
			return cell.IsFullyBuilt() ? "ready" : "in preparation";
		}
	}
}
