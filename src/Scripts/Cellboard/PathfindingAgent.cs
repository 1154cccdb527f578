/*
 * Moves an object along A* paths through a Seeker component on the same object. Every path this
 * agent's seeker calculates is shifted by pathOffset in PostProcessPath before request callbacks
 * see it. RequestPathToPosition reports either the shifted point list or a not-found callback. The
 * static PathExists checks whether two points' nearest nodes are connected, without calculating a
 * path.
 */
using UnityEngine;
using Pathfinding;
using System;

using Belsavel.Core;
using System.Collections.Generic;

namespace Belsavel.CellBoard
{
    public class PathfindingAgent : MonoBehaviour
    {
        private Seeker _seeker;
        /// <summary>
        /// Added to every point of each calculated path, e.g. offset (0,0.5,0) turns (3,0,4) into
        /// (3,0.5,4).
        /// </summary>
        public Vector3 pathOffset = default(Vector3);

        public static bool PathExists(Vector3 pointA, Vector3 pointB, bool allowSameNode = false)
        {
            NNInfo nearestToA = AstarPath.active.GetNearest(pointA);
            GraphNode nodeA = nearestToA.node;

            NNInfo nearestToB = AstarPath.active.GetNearest(pointB);
            GraphNode nodeB = nearestToB.node;

            bool hasPath = false;

            // Either point lacking a nearest node means no path.
            if(nodeA != null && nodeB != null) {
                // Two points on the same node count as unreachable unless allowSameNode is set.
                if(allowSameNode || nodeA.NodeIndex != nodeB.NodeIndex) {
                    hasPath = PathUtilities.IsPathPossible(nodeA, nodeB);
                }
            }

            return hasPath;
        }

        private void Awake()
        {
            _seeker = gameObject.GetOrAddComponent<Seeker>();
            _seeker.postProcessPath += PostProcessPath;
        }

        private void PostProcessPath(Path p)
        {
            // A new list replaces vectorPath rather than changing the points in place.
            List<Vector3> path = p.vectorPath;
            List<Vector3> offsetPath = new List<Vector3>();

            for(int x = 0; x < path.Count; x++) {
                Vector3 position = path[x];
                Vector3 offsetPosition = new Vector3(position.x + pathOffset.x,
                    path[x].y + pathOffset.y,
                    path[x].z + pathOffset.z);

                offsetPath.Add(offsetPosition);
            }
            p.vectorPath = offsetPath;
        }

        public void RequestPathToPosition(Vector3 destination, Action<Vector3[]> onPathCalculated, Action onPathNotFound)
        {
            // Being already at the destination reports an empty path at once without asking the
            // seeker.
            if(destination.EqualsVector3(transform.position)) {
                onPathCalculated(new Vector3[]{});
                return;
            }
			_seeker.StartPath(transform.position, destination, delegate(Path path) {
                if(path.error) {
                    onPathNotFound();
                } else {
                    onPathCalculated(path.vectorPath.ToArray());
                }
            });
        }

        public bool IsRequestingPath()
        {
            // True while the seeker's current path has not finished calculating.
            return !_seeker.IsDone();
        } 
    }
}
