/*
 * Keeps an A* grid graph matching the board so agents can path around cells. Awake creates the
 * AstarPath component with one grid graph, configures it and subscribes to board events. Events
 * that change the board's extent (initial cells, new expansions) resize the graph and then rescan.
 * Cell additions, collider removals and moves only rescan. Scans go through AstarPath's
 * safe-update queue, and after every scan OnBoardPathfinderUpdate is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;
using UnityEngine;
using Pathfinding;

namespace Belsavel.CellBoard
{
    public class BoardPathfinder : BoardFeature
    {
        public const string kPathfinderLayerName = "Pathfinder";

        public SharedBoard Model
        {
            get { return Singleton<SharedBoard>.Instance; }
        }

        public static event Action OnBoardPathfinderUpdate = delegate { };

        private AstarPath _pathfinder;
        private GridGraph _graph;

        /// <summary>
        /// Read by RescanGraph; when true, rescans requested during a frame collapse into one at
        /// the frame's end.
        /// </summary>
        [DisableInspectorOnPlay, SerializeField]
        private bool scanOnFrameEnd = false;

        /// <summary>
        /// Set while an end-of-frame rescan is pending so further requests in that frame don't
        /// start another coroutine.
        /// </summary>
        private bool _scanScheduled = false;

        /// <summary>
        /// Copied into the graph's height mask in HandleAwake, so changing this field afterwards
        /// doesn't reach the graph.
        /// </summary>
        public LayerMask pathfindingLayers;

        [DisableInspectorOnPlay, SerializeField]
        private float maxClimb = 0.4f;

        protected override void HandleAwake()
        {
            // Adds one grid graph to a new A* component; GetFirst returns that graph because it is
            // the only one added here.
            _pathfinder = gameObject.AddComponent<AstarPath>();
            _pathfinder.astarData.AddGraph(typeof(GridGraph));
            _graph = (GridGraph)(_pathfinder.graphs.GetFirst<NavGraph>());

            _pathfinder.logPathResults = PathLog.OnlyErrors;
            _pathfinder.threadCount = ThreadCount.Four;
            _pathfinder.maxFrameTime = 10;
            _pathfinder.maxNearestNodeDistance = 0.5f;

            // Four neighbours without corner cutting limit movement to the grid axes.
            _graph.cutCorners = false;
            _graph.neighbours = NumNeighbours.Four;

			_graph.collision.type = ColliderType.Sphere;
			_graph.maxClimb = maxClimb;
            _graph.collision.heightMask = pathfindingLayers;
            
            // Every subscription made here is removed in HandleOnDestroy.
            BoardManager.OnInitialCellsAddedToBoard += HandleOnInitialCellsAddedToBoard;
            BoardManager.OnCellAddedToBoard += HandleOnCellAddedToBoard;
            Cell.CellColliderRemoved += HandleOnCellColliderRemoved;
            BoardExpansionFeatureModel.OnExpansionAdded += HandleOnExpansionAdded;
            BoardManager.OnCellTransformDidChange += HandleOnCellTransformChanged;

            // Raised after every scan of any AstarPath and relayed as OnBoardPathfinderUpdate.
            AstarPath.OnLatePostScan += OnLatePostScan;
        }

        protected override void HandleOnDestroy()
        {
            BoardManager.OnInitialCellsAddedToBoard -= HandleOnInitialCellsAddedToBoard;
            BoardManager.OnCellAddedToBoard -= HandleOnCellAddedToBoard;
            Cell.CellColliderRemoved -= HandleOnCellColliderRemoved;
            BoardExpansionFeatureModel.OnExpansionAdded -= HandleOnExpansionAdded;
            BoardManager.OnCellTransformDidChange -= HandleOnCellTransformChanged;

            AstarPath.OnLatePostScan -= OnLatePostScan;
        }

        protected void RecalculateGraphDimensions()
        {
            IntRect bounds = Model.BoundingRect;
            Vector2 gridCenter = Model.Center;
            // The graph is centred half a cell back on x and z and sized to the board bounds times
            // node size, e.g. bounds 20x30 with node size 1 and centre (10,15) give size (20,30)
            // at (9.5,0,14.5).
            Vector3 offset = new Vector3(-0.5f, 0f, -0.5f);
            _graph.center =  new Vector3(gridCenter.x, 0f, gridCenter.y) + offset;
            _graph.unclampedSize = new Vector2(bounds.width, bounds.height) * _graph.nodeSize;
        }
        
        /// <summary>
        /// Nothing to reload; the graph follows the board events instead.
        /// </summary>
        protected override void ReloadData()
        {
        }
        
        #region EventCallbacks
        private void HandleOnInitialCellsAddedToBoard(List<Cell> cells)
        {
            ResetGraphDimensions();
        }
        
        private void HandleOnCellAddedToBoard(Cell cell)
        {
            RescanGraph();
        }
        
        private void HandleOnCellColliderRemoved()
        {
            RescanGraph();
        }
        
        private void HandleOnCellTransformChanged(Cell cell, TransformData fromTransform, TransformData toTransform)
        {
            RescanGraph();
        }
        
        private void HandleOnExpansionAdded(int expansionId)
        {
            ResetGraphDimensions();
        }

        void OnLatePostScan(AstarPath script) {
            OnBoardPathfinderUpdate();
        }
        #endregion
        #region Rebuild/Update Nodes
        protected void RescanGraph()
        {
            if(scanOnFrameEnd) {
                if(!_scanScheduled) {
                    StartCoroutine(LateRescanGraph());
                    _scanScheduled = true;
                }
            } else {
                ImmediateRescanGraph();
            }
        }
        
        private void ImmediateRescanGraph()
        {
            // The scan is deferred until the pathfinder allows graph changes, and it scans the
            // active AstarPath instance.
            AstarPath.RegisterSafeUpdate(()=>{
                AstarPath.active.Scan();
            });
        }
        
        private IEnumerator LateRescanGraph()
        {
            // Waiting for the end of the frame lets several requests in one frame share a single
            // scan; the flag clears once that scan is registered.
            yield return new WaitForEndOfFrame();
            ImmediateRescanGraph();
            _scanScheduled = false;
        }
        
        protected void ResetGraphDimensions()
        {
            // Dimensions are updated first so the scan covers the new extent.
            RecalculateGraphDimensions();
            RescanGraph();
        }
        #endregion
    }
}
