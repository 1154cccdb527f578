// The Unity player's part: the city-builder's world around its board: the camera with its states and bounds, the ground the walkers' graph stands on and a walker, the mesh merging and baking singletons, the statue's model, the debug build's FPS counter.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Belsavel.CameraTools;
using Belsavel.CellBoard;
using Belsavel.CellBoard.NPCs;
using Belsavel.Core;
using Belsavel.Core.MeshMerge;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
	public static partial class Scenes
	{
		// The main camera looks straight down at the board; it pans and zooms in its free motion, kept over the ground of CameraBounds between heights 10 and 30.
		private static void BuildCellBoardCamera()
		{
			GameObject camera = new GameObject("Main Camera");
			camera.SetActive(false);
			camera.tag = "MainCamera";
			Camera view = camera.AddComponent<Camera>();
			view.orthographic = true;
			view.orthographicSize = 6f;
			camera.transform.position = new Vector3(3f, 20f, 4.5f);
			camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			camera.AddComponent<PhysicsRaycaster>().eventMask = Physics.DefaultRaycastLayers & ~LayerMask.GetMask(BoardPathfinder.kPathfinderLayerName);
			CameraInputHandler input = camera.AddComponent<CameraInputHandler>();
			GameObject bounds = new GameObject("CameraBounds");
			bounds.layer = LayerMask.NameToLayer("Ignore Raycast");
			BoxCollider ground = bounds.AddComponent<BoxCollider>();
			ground.center = new Vector3(4f, 0f, 4f);
			ground.size = new Vector3(9f, 0.5f, 9f);
			CameraBoundaryChecker boundary = bounds.AddComponent<CameraBoundaryChecker>();
			boundary.attachedCamera = view;
			boundary.cameraMinHeight = 10f;
			boundary.cameraMaxHeight = 30f;
			CameraStateFreeMotion freeMotion = camera.AddComponent<CameraStateFreeMotion>();
			freeMotion.boundaryChecker = boundary;
			freeMotion.angleZoomMin = 90f;
			freeMotion.angleZoomMax = 90f;
			freeMotion.zoomMulitplier = 0.05f;
			camera.AddComponent<CameraStateDragItem>();
			camera.AddComponent<CameraStateCenter>().cameraInputHandler = input;
			camera.AddComponent<CameraStateAnimateTo>();
			camera.AddComponent<CameraController>();
			camera.SetActive(true);
		}

		// The walkers' graph stands on the ground of the "Pathfinder" layer, below the ground tiles, and climbs onto no cell; taps go past it.
		// Then the mesh merging, NPC mesh baking and billboard singletons, the debug overlay and the walker's spawn point.
		private static void BuildCellBoardWorld(GameObject singletons, GameObject board, BoardPathfinder pathfinder)
		{
			pathfinder.gameObject.layer = LayerMask.NameToLayer(BoardPathfinder.kPathfinderLayerName);
			BoxCollider ground = pathfinder.gameObject.AddComponent<BoxCollider>();
			ground.center = new Vector3(0f, -0.25f, 0f);
			ground.size = new Vector3(1000f, 0.5f, 1000f);
			pathfinder.pathfindingLayers = LayerMask.GetMask(Cell.kCellLayerName, BoardPathfinder.kPathfinderLayerName);

			MeshMergeManager merge = Child(singletons, "MeshMergeManager").AddComponent<MeshMergeManager>();
			Serialize(merge, "_mergeHolderPrefab", Host.BuildPrefab(() => new GameObject("MergedMesh", typeof(MeshFilter), typeof(MeshRenderer))));
			Serialize(merge, "_mergedHoldersParent", new GameObject("MergedMeshes").transform);
			Serialize(merge, "_maxBoundsForMergeGroup", new Vector3(10f, 10f, 10f));
			GameObject baker = Child(singletons, "MeshBakerManager");
			baker.SetActive(false);
			MeshBakerManager bakerManager = baker.AddComponent<MeshBakerManager>();
			bakerManager.meshbaker = Child(baker, "NPCBaker").AddComponent<MB3_MeshBaker>();
			bakerManager.boundsScript = bakerManager.meshbaker.gameObject.AddComponent<MB2_UpdateSkinnedMeshBoundsFromBounds>();
			baker.SetActive(true);
			Child(singletons, "BillboardManager").AddComponent<BillboardManager>();
			GameObject overlay = new GameObject("DebugOverlay", typeof(RectTransform));
			overlay.AddComponent<Canvas>();
			Ui(overlay, "FPSCounter").AddComponent<Belsavel.UI.FPSCounter>();

			GameObject spawnPoint = Child(board, "WalkerSpawnPoint");
			spawnPoint.transform.localPosition = new Vector3(5f, 0f, 8f);
			spawnPoint.AddComponent<WalkerSpawnPoint>().walkerPrefab = Host.BuildPrefab(() =>
			{
				GameObject walker = new GameObject("NPC");
				walker.AddComponent<PathfindingAgent>();
				walker.AddComponent<NPC>();
				Child(walker, "Body").AddComponent<SkinnedMeshRenderer>();
				walker.AddComponent<AddToMeshBaker>();
				return walker;
			});
		}

		// A state's CTA, shown over the cell while the state lasts: CTAInfo names its model for the state.
		private static CTAStateMachineBehaviour CallToAction(string state)
		{
			CTAStateMachineBehaviour cta = ScriptableObject.CreateInstance<CTAStateMachineBehaviour>();
			cta.ctaStateName = state;
			cta.ctaOffset = Vector3.up;
			return cta;
		}

		private static readonly Material BoardMaterial = new Material(Shader.Find("Unlit/Texture"));

		// The statue's model: a quad of the board's unlit material, and a label that faces the camera.
		private static void RegisterCellBoardWorld()
		{
			RegisterNamedPrefab("item_40", () =>
			{
				GameObject model = new GameObject("item_40");
				Mesh quad = new Mesh { vertices = new[] { new Vector3(-0.5f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, -0.5f) }, triangles = new[] { 0, 1, 2, 0, 2, 3 } };
				model.AddComponent<MeshFilter>().sharedMesh = quad;
				model.AddComponent<MeshRenderer>().sharedMaterial = BoardMaterial;
				Child(model, "Label").AddComponent<Billboard>().autoInit = true;
				return model;
			});
		}
	}

	// Stands in for the game's NPC spawner, which the tree lacks: once the board has its first cells, puts the walker on this spot
	// (MeshBakerManager drops what it baked before the board came, and the walker's graph is sized to the board then).
	public class WalkerSpawnPoint : MonoBehaviour
	{
		public GameObject walkerPrefab;

		void Awake()
		{
			BoardManager.OnInitialCellsAddedToBoard += Spawn;
		}

		void OnDestroy()
		{
			BoardManager.OnInitialCellsAddedToBoard -= Spawn;
		}

		void Spawn(List<Cell> cells)
		{
			BoardManager.OnInitialCellsAddedToBoard -= Spawn;
			GameObject walker = Instantiate(walkerPrefab, transform.position, transform.rotation, transform.parent);
			walker.name = walkerPrefab.name;
		}
	}

	public static partial class Screen
	{
		// The camera: where it stands, its height over the ground (its zoom) and its state.
		static void LookCellBoardCamera(StringBuilder text)
		{
			CameraController camera = Camera.main.GetComponent<CameraController>();
			Vector3 position = camera.transform.position;
			text.AppendLine("  camera at " + position.x.ToString("0.0", CultureInfo.InvariantCulture) + "," + position.z.ToString("0.0", CultureInfo.InvariantCulture)
				+ " height " + UnityEngine.Object.FindObjectOfType<CameraBoundaryChecker>().CameraHeight.ToString("0.0", CultureInfo.InvariantCulture) + ", " + camera.GetCurrentState().StateID);
		}

		// The meshes merged (or shown by their own renderers), the baked ones, the cells pulsing and the labels facing the camera.
		static void LookCellBoardMeshes(StringBuilder text)
		{
			foreach (Cell cell in UnityEngine.Object.FindObjectsOfType<Cell>().Where(c => c.GetComponentInChildren<MeshRenderer>() != null).OrderBy(c => c.CellId))
			{
				MeshRenderer mesh = cell.GetComponentInChildren<MeshRenderer>();
				Billboard label = cell.GetComponentInChildren<Billboard>();
				text.AppendLine("  mesh of cell " + cell.CellId + ": " + (mesh.GetComponent<MeshMergeComponent>() != null && MeshMergeManager.Instance.IsMerged(mesh.GetComponent<MeshMergeComponent>()) && !mesh.enabled ? "merged" : "own renderer")
					+ (mesh.sharedMaterial != null && mesh.sharedMaterial.shader == Shader.Find("Custom/Pulse") ? ", pulsing" : "")
					+ (label != null && Vector3.Dot(label.transform.forward, Camera.main.transform.forward) < -0.99f ? ", label faces the camera" : ""));
			}
			MeshFilter[] merged = GameObject.Find("MergedMeshes").GetComponentsInChildren<MeshFilter>();
			text.AppendLine("  merged meshes: " + merged.Length + " (" + merged.Sum(m => m.sharedMesh != null ? m.sharedMesh.vertexCount : 0) + " vertices)");
			foreach (CTABehaviour cta in UnityEngine.Object.FindObjectsOfType<CTABehaviour>().Where(c => c.transform.childCount > 0))
			{
				Cell cell = cta.GetComponentInParent<Cell>();
				text.AppendLine("  CTA over " + (cell != null ? "cell " + cell.CellId : cta.transform.parent.name) + ": " + cta.transform.GetChild(0).name.Replace("(Clone)", ""));
			}
			MB3_MeshBaker baker = UnityEngine.Object.FindObjectOfType<MB3_MeshBaker>();
			text.AppendLine("  baked: " + string.Join(", ", baker.GetObjectsInCombined().Select(o => o.transform.parent.name + "/" + o.name + (o.GetComponent<Renderer>().enabled ? "" : " (own renderer off)"))));
		}

		// The walkers: where each stands, the waypoint it goes to and the path it found.
		static void LookCellBoardWorld(StringBuilder text)
		{
			LookCellBoardCamera(text);
			LookCellBoardMeshes(text);
			foreach (NPC walker in UnityEngine.Object.FindObjectsOfType<NPC>())
			{
				text.Append("  walker " + walker.name + " at " + Point(walker.transform.position));
				if (walker.Destination == null)
				{
					text.AppendLine(": no way to a " + walker.destinationType.ToString().ToLowerInvariant());
					continue;
				}
				Cell cell = walker.Destination.GetComponentInParent<Cell>();
				text.AppendLine(": to the " + walker.destinationType.ToString().ToLowerInvariant() + (cell != null ? " of cell " + cell.CellId : "") + " at " + Point(walker.Destination.transform.position)
					+ (walker.Path.Count > 0 ? ", path " + string.Join(" ", walker.Path.Select(Point)) : ", arrived"));
			}
		}

		private static string Point(Vector3 position)
		{
			return Mathf.RoundToInt(position.x) + "," + Mathf.RoundToInt(position.z);
		}
	}
}
