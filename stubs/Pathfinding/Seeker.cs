// Stand-in for the A* Pathfinding Project's Seeker and Path: searches the active grid graph with A* at once.
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class Seeker : MonoBehaviour
{
	public Action<Path> postProcessPath;

	private bool _searching;

	public bool IsDone()
	{
		return !_searching;
	}

	/// <summary>
	/// Unlike the library's Seeker, which queues the request and calls back in a later frame, this
	/// stub searches at once. The callback runs, and IsDone is true, before StartPath returns.
	/// </summary>
	public Path StartPath(Vector3 start, Vector3 end, Action<Path> callback)
	{
		_searching = true;
		Path path = new Path();
		AstarPath astar = AstarPath.active;
		GraphNode startNode = astar == null ? null : astar.GetNearest(start).node;
		GraphNode endNode = astar == null ? null : astar.GetNearest(end).node;
		List<GraphNode> nodes = startNode == null || endNode == null ? null : Path.Search(startNode, endNode);
		if (nodes == null)
		{
			path.error = true;
		}
		else
		{
			foreach (GraphNode node in nodes)
			{
				path.path.Add(node);
				path.vectorPath.Add(node.position);
			}
		}
		_searching = false;
		if (!path.error && postProcessPath != null)
		{
			postProcessPath(path);
		}
		if (callback != null)
		{
			callback(path);
		}
		return path;
	}
}

namespace Pathfinding
{
	public class Path
	{
		public bool error;
		public List<GraphNode> path = new List<GraphNode>();
		public List<Vector3> vectorPath = new List<Vector3>();

		// A* over the nodes' links; answers null when the end cannot be reached.
		internal static List<GraphNode> Search(GraphNode start, GraphNode end)
		{
			if (!PathUtilities.IsPathPossible(start, end))
			{
				return null;
			}
			Dictionary<GraphNode, float> cost = new Dictionary<GraphNode, float>();
			Dictionary<GraphNode, GraphNode> cameFrom = new Dictionary<GraphNode, GraphNode>();
			SortedSet<(float, int, GraphNode)> open = new SortedSet<(float, int, GraphNode)>(Comparer<(float, int, GraphNode)>.Create((a, b) => a.Item1 != b.Item1 ? a.Item1.CompareTo(b.Item1) : a.Item2.CompareTo(b.Item2)));
			cost[start] = 0f;
			open.Add((GridGraph.Distance(start.position, end.position), start.NodeIndex, start));
			while (open.Count > 0)
			{
				(float, int, GraphNode) current = open.Min;
				open.Remove(current);
				GraphNode node = current.Item3;
				if (node == end)
				{
					List<GraphNode> result = new List<GraphNode>();
					for (GraphNode n = end; n != null; n = cameFrom.ContainsKey(n) ? cameFrom[n] : null)
					{
						result.Add(n);
					}
					result.Reverse();
					return result;
				}
				foreach (GraphNode next in node._neighbours)
				{
					float nextCost = cost[node] + GridGraph.Distance(node.position, next.position);
					float oldCost;
					if (cost.TryGetValue(next, out oldCost))
					{
						if (nextCost >= oldCost)
						{
							continue;
						}
						open.Remove((oldCost + GridGraph.Distance(next.position, end.position), next.NodeIndex, next));
					}
					cost[next] = nextCost;
					cameFrom[next] = node;
					open.Add((nextCost + GridGraph.Distance(next.position, end.position), next.NodeIndex, next));
				}
			}
			return null;
		}
	}
}
