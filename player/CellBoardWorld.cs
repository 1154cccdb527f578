// The Unity player's part: the city-builder's world around its board: the camera with its states and bounds, the ground the walkers' graph stands on and a walker.
using System.Globalization;
using System.Linq;
using System.Text;
using Belsavel.CameraTools;
using Belsavel.CellBoard;
using Belsavel.CellBoard.NPCs;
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
		private static void BuildCellBoardWorld(GameObject board, BoardPathfinder pathfinder)
		{
			pathfinder.gameObject.layer = LayerMask.NameToLayer(BoardPathfinder.kPathfinderLayerName);
			BoxCollider ground = pathfinder.gameObject.AddComponent<BoxCollider>();
			ground.center = new Vector3(0f, -0.25f, 0f);
			ground.size = new Vector3(1000f, 0.5f, 1000f);
			pathfinder.pathfindingLayers = LayerMask.GetMask(Cell.kCellLayerName, BoardPathfinder.kPathfinderLayerName);

			GameObject walker = new GameObject("NPC");
			walker.transform.SetParent(board.transform, false);
			walker.transform.localPosition = new Vector3(5f, 0f, 8f);
			walker.AddComponent<PathfindingAgent>();
			walker.AddComponent<NPC>();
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

		// The walkers: where each stands, the waypoint it goes to and the path it found.
		static void LookCellBoardWorld(StringBuilder text)
		{
			LookCellBoardCamera(text);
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
