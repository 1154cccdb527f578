/*
 * Walks an NPC along a path to the nearest reachable waypoint of its destination type. Each board
 * pathfinder update reselects the destination: it filters waypoints by a reachability check,
 * orders them by squared distance and takes the first. The path to it is requested from the agent
 * and consumed point by point in Update at a fixed speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belsavel.CellBoard.NPCs
{
	[RequireComponent(typeof(PathfindingAgent))]
	public class NPC : MonoBehaviour
	{
		public static event Action<GameObject> NPCDeSpawned = delegate {};
		public static event Action<NPC> GameObjectDestroyedEvent = delegate {};

		public NPCWaypointType destinationType = NPCWaypointType.Pantry;
		public float speed = 1f;

		private PathfindingAgent _agent;
		private List<Vector3> _path = new List<Vector3>();

		public NPCWaypoint Destination { get; private set; }

		public List<Vector3> Path
		{
			get { return _path; }
		}

		void Awake()
		{
			_agent = GetComponent<PathfindingAgent>();
			BoardPathfinder.OnBoardPathfinderUpdate += FindPath;
		}

		void Update()
		{
			if (_path.Count == 0)
			{
				return;
			}
			transform.position = Vector3.MoveTowards(transform.position, _path[0], speed * Time.deltaTime);
			// Exact equality holds because MoveTowards returns the target itself once it is within
			// one step.
			if (transform.position == _path[0])
			{
				_path.RemoveAt(0);
			}
		}

		void FindPath()
		{
			Destination = NPCWaypoint.WaypointsOfType(destinationType)
				.Where(waypoint => PathfindingAgent.PathExists(transform.position, waypoint.transform.position, true))
				.OrderBy(waypoint => (waypoint.transform.position - transform.position).sqrMagnitude)
				.FirstOrDefault();
			// The old path is cleared even when no destination is found, so the NPC stops moving.
			_path.Clear();
			if (Destination != null)
			{
				_agent.RequestPathToPosition(Destination.transform.position, path => _path.AddRange(path), () => Destination = null);
			}
		}

		void OnDisable()
		{
			NPCDeSpawned(gameObject);
		}

		void OnDestroy()
		{
			BoardPathfinder.OnBoardPathfinderUpdate -= FindPath;
			GameObjectDestroyedEvent(this);
		}
	}
}
