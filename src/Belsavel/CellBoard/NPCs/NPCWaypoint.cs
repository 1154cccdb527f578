/*
 * Every enabled waypoint sits in one static list shared by all instances: OnEnable adds it and
 * OnDisable removes it. MakeWaypoint puts the component and its type on parent.AddChild(name), and
 * WaypointsOfType filters the list and skips destroyed entries.
 */
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.CellBoard.NPCs
{
	public class NPCWaypoint : MonoBehaviour
	{
		private static List<NPCWaypoint> _waypoints = new List<NPCWaypoint>();

		public NPCWaypointType waypointType;

		public static NPCWaypoint MakeWaypoint(NPCWaypointType waypointType, string name, Transform parent)
		{
			NPCWaypoint waypoint = parent.AddChild(name).AddComponent<NPCWaypoint>();
			waypoint.waypointType = waypointType;
			return waypoint;
		}

		public static List<NPCWaypoint> WaypointsOfType(NPCWaypointType waypointType)
		{
			return _waypoints.FindAll(waypoint => waypoint != null && waypoint.waypointType == waypointType);
		}

		void OnEnable()
		{
			_waypoints.Add(this);
		}

		void OnDisable()
		{
			_waypoints.Remove(this);
		}
	}
}
