// Stand-in for the A* Pathfinding Project: grid graphs scanned at once and searched with A* on the calling thread.
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;
	public static event Action<AstarPath> OnLatePostScan = delegate { };

	public AstarData astarData = new AstarData();
	/// <summary>
	/// logPathResults and maxFrameTime are never read in this stub, so no path logging happens and
	/// no per-frame time budget is kept.
	/// </summary>
	public PathLog logPathResults = PathLog.Normal;
	/// <summary>
	/// No pathfinding threads ever start here, unlike the library. threadCount only decides whether
	/// RegisterSafeUpdate runs a callback at once or at the next Update.
	/// </summary>
	public ThreadCount threadCount = ThreadCount.None;
	public float maxFrameTime = 1f;
	public float maxNearestNodeDistance = 100f;

	public NavGraph[] graphs
	{
		get { return astarData.graphs; }
	}

	static readonly List<Action> _safeUpdates = new List<Action>();

	// Runs the callback when the pathfinding threads are paused: at the next update, or at once without threads.
	public static void RegisterSafeUpdate(Action callback)
	{
		if (callback == null)
		{
			return;
		}
		if (active == null || active.threadCount == ThreadCount.None)
		{
			callback();
			return;
		}
		_safeUpdates.Add(callback);
	}

	private void Update()
	{
		Action[] callbacks = _safeUpdates.ToArray();
		_safeUpdates.Clear();
		foreach (Action callback in callbacks)
		{
			callback();
		}
	}

	private void Awake()
	{
		active = this;
	}

	private void OnDestroy()
	{
		if (active == this)
		{
			active = null;
		}
	}

	public void Scan()
	{
		int firstIndex = 0;
		foreach (NavGraph graph in astarData.graphs)
		{
			firstIndex += graph.ScanInternal(firstIndex);
		}
		OnLatePostScan(this);
	}

	public NNInfo GetNearest(Vector3 position)
	{
		// Only node is set in the returned NNInfo, while the library's result also carries the
		// position clamped onto that node.
		NNInfo best = new NNInfo();
		float bestDistance = float.PositiveInfinity;
		foreach (NavGraph graph in astarData.graphs)
		{
			float distance;
			GraphNode node = graph.GetNearest(position, maxNearestNodeDistance, out distance);
			if (node != null && distance < bestDistance)
			{
				bestDistance = distance;
				best.node = node;
			}
		}
		return best;
	}
}

namespace Pathfinding
{
	public enum PathLog
	{
		None,
		Normal,
		OnlyErrors
	}

	public enum ThreadCount
	{
		None,
		One,
		Two,
		Three,
		Four
	}

	public enum NumNeighbours
	{
		Four,
		Eight
	}

	public enum ColliderType
	{
		Sphere,
		Capsule,
		Ray
	}

	public class AstarData
	{
		public NavGraph[] graphs = new NavGraph[0];

		public NavGraph AddGraph(Type type)
		{
			NavGraph graph = (NavGraph)Activator.CreateInstance(type);
			List<NavGraph> list = new List<NavGraph>(graphs);
			list.Add(graph);
			graphs = list.ToArray();
			return graph;
		}
	}

	public struct NNInfo
	{
		public GraphNode node;
	}

	public class GraphNode
	{
		public int NodeIndex;
		public bool Walkable = true;
		public int Area;
		public Vector3 position;
		internal List<GraphNode> _neighbours = new List<GraphNode>();
	}

	// The height check: a ray down from above each node puts it on the first collider of heightMask; no ground, no walking.
	public class GraphCollision
	{
		/// <summary>
		/// type is never read. The library also tests each node for obstacles with a capsule,
		/// sphere or ray, while this stub checks only for ground below the node.
		/// </summary>
		public ColliderType type = ColliderType.Capsule;
		public LayerMask heightMask = -1;
		public float fromHeight = 100f;
		public bool unwalkableWhenNoGround = true;

		internal bool CheckHeight(Vector3 position, out float height)
		{
			RaycastHit hit;
			bool ground = Physics.Raycast(new Ray(position + Vector3.up * fromHeight, Vector3.down), out hit, float.PositiveInfinity, heightMask);
			height = ground ? hit.point.y : position.y;
			return ground || !unwalkableWhenNoGround;
		}
	}

	public abstract class NavGraph
	{
		// Builds the nodes, numbering them from firstIndex; answers how many it made.
		internal abstract int ScanInternal(int firstIndex);

		internal abstract GraphNode GetNearest(Vector3 position, float maxDistance, out float distance);
	}

	public class GridGraph : NavGraph
	{
		public Vector3 center;
		public Vector2 unclampedSize = new Vector2(10f, 10f);
		public float nodeSize = 1f;
		public float maxClimb = 0.4f;
		public bool cutCorners = true;
		public NumNeighbours neighbours = NumNeighbours.Eight;
		public GraphCollision collision = new GraphCollision();

		public int width;
		public int depth;
		public GraphNode[] nodes = new GraphNode[0];

		internal override int ScanInternal(int firstIndex)
		{
			width = Math.Max(1, (int)Math.Round(unclampedSize.x / nodeSize));
			depth = Math.Max(1, (int)Math.Round(unclampedSize.y / nodeSize));
			nodes = new GraphNode[width * depth];
			for (int z = 0; z < depth; z++)
			{
				for (int x = 0; x < width; x++)
				{
					GraphNode node = new GraphNode();
					node.NodeIndex = firstIndex + z * width + x;
					node.position = new Vector3(center.x + (x + 0.5f - width * 0.5f) * nodeSize, center.y, center.z + (z + 0.5f - depth * 0.5f) * nodeSize);
					float height;
					node.Walkable = collision.CheckHeight(node.position, out height);
					node.position.y = height;
					nodes[z * width + x] = node;
				}
			}
			int[] dx = { 1, 0, -1, 0, 1, -1, -1, 1 };
			int[] dz = { 0, 1, 0, -1, 1, 1, -1, -1 };
			int directions = neighbours == NumNeighbours.Four ? 4 : 8;
			for (int z = 0; z < depth; z++)
			{
				for (int x = 0; x < width; x++)
				{
					GraphNode node = nodes[z * width + x];
					for (int d = 0; d < directions; d++)
					{
						GraphNode other = NodeAt(x + dx[d], z + dz[d]);
						if (other == null || !other.Walkable || !node.Walkable || (maxClimb > 0f && Math.Abs(other.position.y - node.position.y) > maxClimb))
						{
							continue;
						}
						if (d >= 4)
						{
							GraphNode sideA = NodeAt(x + dx[d], z);
							GraphNode sideB = NodeAt(x, z + dz[d]);
							bool openA = sideA != null && sideA.Walkable;
							bool openB = sideB != null && sideB.Walkable;
							if (cutCorners ? !(openA || openB) : !(openA && openB))
							{
								continue;
							}
						}
						node._neighbours.Add(other);
					}
				}
			}
			int area = 0;
			foreach (GraphNode node in nodes)
			{
				if (node.Walkable && node.Area == 0)
				{
					area++;
					Stack<GraphNode> open = new Stack<GraphNode>();
					node.Area = area;
					open.Push(node);
					while (open.Count > 0)
					{
						foreach (GraphNode next in open.Pop()._neighbours)
						{
							if (next.Area == 0)
							{
								next.Area = area;
								open.Push(next);
							}
						}
					}
				}
			}
			return nodes.Length;
		}

		public GraphNode NodeAt(int x, int z)
		{
			return x < 0 || z < 0 || x >= width || z >= depth ? null : nodes[z * width + x];
		}

		internal override GraphNode GetNearest(Vector3 position, float maxDistance, out float distance)
		{
			distance = float.PositiveInfinity;
			GraphNode best = null;
			double fx = (position.x - center.x) / nodeSize + width * 0.5;
			double fz = (position.z - center.z) / nodeSize + depth * 0.5;
			GraphNode cell = NodeAt((int)Math.Floor(fx), (int)Math.Floor(fz));
			if (cell != null && cell.Walkable)
			{
				distance = Distance(cell.position, position);
				return cell;
			}
			foreach (GraphNode node in nodes)
			{
				float d = Distance(node.position, position);
				if (node.Walkable && d < distance && d <= maxDistance)
				{
					distance = d;
					best = node;
				}
			}
			return best;
		}

		internal static float Distance(Vector3 a, Vector3 b)
		{
			float x = a.x - b.x;
			float z = a.z - b.z;
			return (float)Math.Sqrt(x * x + z * z);
		}
	}

	public static class PathUtilities
	{
		public static bool IsPathPossible(GraphNode a, GraphNode b)
		{
			return a.Walkable && b.Walkable && a.Area == b.Area;
		}
	}
}
