/*
 * Builds and runs the live cell board in a Unity scene, backed by the shared SharedBoard model.
 * ReloadData tears down the previous board view, then sizes the grid from the model's bounding
 * rectangles and creates one cell per model message. It reports loading progress as each cell's
 * item finishes loading or fails. After loading, the manager answers cells' placement, adjacency
 * and free-position queries through the grid and physics casts, and writes cell moves back to the
 * model. Adding, storing, selling and removing cells update model, grid occupancy, currency and
 * queued change events, then raise static board events and EventManager broadcasts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TypeReferences;
using Belsavel.GameModes;
using Belsavel.Events;
using Belsavel.Currency;
using Belsavel.Core.ChangeEvents;
using Belsavel.Items;
using Belsavel.Core;
using Belsavel.CellBoard.PositionFinders;
using Belsavel.Core.Initialization;

namespace Belsavel.CellBoard 
{
    public class BoardManager : BoardFeature, ICellDataSource, ICellListener, IProgressNotifier
    {
        /// <summary>
        /// Default prefab returned by CellWrapperPrefab; HandleAwake substitutes an empty
        /// GameObject when it is unassigned.
        /// </summary>
        [SerializeField] protected GameObject _cellPrefab;

        /// <summary>
        /// Concrete message type that CreateCell instantiates through its parameterless
        /// constructor; when the reference is null, CreateCell returns null.
        /// </summary>
        [ClassImplements(typeof(ICellMessage))]
        public ClassTypeReference cellMessageType;

        public delegate void CellCallback(Cell cell);
        /// <summary>
        /// Static events start with an empty delegate, so they can be raised without a null check
        /// even when nothing has subscribed.
        /// </summary>
        public static event CellCallback OnCellAddedToBoard = delegate {};
        public static event CellCallback OnCellRemovedFromBoard = delegate {};

        public delegate void CellSetupCallback(List<Cell> cells);
        public static event CellSetupCallback OnInitialCellsAddedToBoard = delegate {};

        /// <summary>
        /// The "Will" event is raised from CellWillMoveToPosition; the "Did" event is raised only
        /// after the model and grid have taken the new transform.
        /// </summary>
        public delegate void CellTransformCallback(Cell cell, TransformData fromTransform, TransformData toTransform);
        public static event CellTransformCallback OnCellTransformWillChange = delegate {};
        public static event CellTransformCallback OnCellTransformDidChange = delegate {};
        public static event Action OnBoardDestroyed = delegate {};

        /// <summary>
        /// Load progress is the fraction of cells whose item has finished, either loaded or failed,
        /// from 0 to 1.
        /// </summary>
        public event Action<IProgressNotifier, float> ProgressUpdatedEvent = delegate {};
        public event Action<IProgressNotifier> ProgressCompleteEvent = delegate {};
            
        GameObject _boardView;
        /// <summary>
        /// Largest cell id seen so far. SetupCells resets it to 0 and raises it while loading;
        /// AddCell raises it too.
        /// </summary>
        ulong _highestCellId;

        public static BoardManager Instance;

        [SerializeField]
        public SharedBoard Model {
            get { return Singleton<SharedBoard>.Instance; }
        }

        /// <summary>
        /// For example, loaded ids 3, 7 and 5 give 8. CreateCell does not advance it, so the value
        /// stays the same until a cell with that id goes through AddCell.
        /// </summary>
        public ulong NextCellId {
            get { return _highestCellId + 1; }
        }

        /// <summary>
        /// Maps the model's 2D center (x, y) onto the world XZ plane at height 0.
        /// </summary>
        public Vector3 BoardCenter {
            get { 
                Vector2 center = Model.Center;
                return new Vector3(center.x, 0, Model.Center.y);
            }
        }

        /// <summary>
        /// Subclasses override this to change the default of true.
        /// </summary>
        public virtual bool ShouldCellsClampOnModel {
            get { return true; }
        }

        /// <summary>
        /// Physics layer mask used by the sphere cast in GetCellsAdjacentToCell and the raycast in
        /// GetCellAtPosition.
        /// </summary>
        [SerializeField]
        LayerMask _adjacencyCheckLayers;
        public LayerMask AdjacencyCheckLayers {
            get { return _adjacencyCheckLayers; }
        }

        [ClassImplements(typeof(IGrid))]
        public ClassTypeReference gridTypeRef;
        IGrid _grid;
        /// <summary>
        /// Created lazily from gridTypeRef on first access, then reused. If the type does not
        /// implement IGrid, the as-cast yields null and creation is tried again on the next access.
        /// </summary>
        public IGrid Grid {
            get {
                if (_grid == null) {
                    _grid = Activator.CreateInstance(gridTypeRef.Type) as IGrid;
                }
                return _grid;
            }
        }

        #region unity

        /// <summary>
        /// Publishes this manager and a factory bound to it as static instances; a later manager's
        /// HandleAwake overwrites both.
        /// </summary>
        protected override void HandleAwake() {
            BoardCellFactory.Instance = new BoardCellFactory(this);
            BoardManager.Instance = this;

            if (_cellPrefab == null) {
                _cellPrefab = new GameObject("ERROR_CELL_NOT_FOUND");
            }
        }

        /// <summary>
        /// Subscribed in Start and removed in HandleOnDestroy, so grid expansions apply only while
        /// this manager is alive.
        /// </summary>
        void Start() {
            BoardExpansionFeatureModel.OnExpansionAdded += HandleOnExpansionAdded;
        }

        protected override void HandleOnDestroy() {
            BoardExpansionFeatureModel.OnExpansionAdded -= HandleOnExpansionAdded;
        }

        #endregion

        #region setup

        /// <summary>
        /// Counters compared in UpdateItemLoadProgress to decide when ProgressCompleteEvent fires.
        /// </summary>
        int _totalCellsToLoad;
        int _totalCellsLoaded;

        /// <summary>
        /// Order matters here. The old view and its child cells are destroyed, the initial game
        /// mode is restored, and listeners hear OnBoardDestroyed. A new view named after the model
        /// is then created. The grid is set up before the cells because SetupCells registers every
        /// cell on Grid.
        /// </summary>
        protected override void ReloadData()
        {
            if (_boardView != null) {
                DestroyObject(_boardView);
            }

            GameModeManager.Instance.EnableInitialGameMode();
        
            OnBoardDestroyed();

            _boardView = new GameObject(Model.Description);
            _boardView.transform.parent = transform;
            transform.position = Model.Position;

            SetupGrid();
            SetupCells();
        }

        void SetupGrid() {
            // Parents the grid under this transform, sizes it to the model's overall and valid
            // rectangles, and hands it to a drag-highlight component added here.
            this.Grid.SetParent(transform);
            this.Grid.SetupWithBoundingRects(Model.BoundingRect, Model.ValidBoundingRects);
            HighlightGridOnCellDrag highlightGridOnCellDrag = gameObject.AddComponent<HighlightGridOnCellDrag>();
            highlightGridOnCellDrag.SetGrid(this.Grid);
        }

        void SetupCells() {
            // With no cell list the loading is already finished, so completion fires at once and
            // anything waiting on progress can continue.
            if (Model.Cells == null) {
                ProgressCompleteEvent(this);
                return;
            }

            _highestCellId = 0;
            _totalCellsToLoad = Model.Cells.Count;
            _totalCellsLoaded = 0;

            List<Cell> cells = new List<Cell>();

            // Item-load listeners are attached before InitWithMessage, so a load result raised
            // during initialisation is still counted.
            foreach (ICellMessage message in Model.Cells) {
                GameObject cellInstance = InstantiateBoardElementForCell(message);
                Cell cell = cellInstance.GetComponent<Cell>();
                AttachCellItemListeners(cell);
                cell.InitWithMessage(message, this, this);

                // Tracks the maximum loaded id so NextCellId continues after it.
                ulong cellId = message.BaseCell.cellId;
                if (cellId > _highestCellId) {
                    _highestCellId = cellId;
                }

                cells.Add(cell);
                // Marks the cell's slots as occupied so later placement checks see it.
                Grid.ObjectPlacedOnGrid(cell);
            }

            OnInitialCellsAddedToBoard(cells);

            // An empty but non-null list would never receive item-load callbacks, so completion
            // must fire here.
            if (_totalCellsToLoad == 0) {
                ProgressCompleteEvent(this);
            }
        }

        /// <summary>
        /// A failed load still counts toward progress, so completion is reached even if an item
        /// fails. Removing the listeners makes sure each cell counts only once.
        /// </summary>
        void HandleCellItemLoadFailed(Cell sender) {
            UpdateItemLoadProgress();
            RemoveCellItemListeners(sender);
        }

        void HandleCellItemLoaded(Cell sender) {
            UpdateItemLoadProgress();
            RemoveCellItemListeners(sender);
        }

        /// <summary>
        /// Example: with 4 cells, the third callback reports 3/4 = 0.75, and the fourth reports 1.0
        /// and then fires ProgressCompleteEvent.
        /// </summary>
        void UpdateItemLoadProgress() {
            _totalCellsLoaded++;
            float progress = ((float)_totalCellsLoaded / (float)_totalCellsToLoad);
            ProgressUpdatedEvent(this, progress);
            if (_totalCellsLoaded == _totalCellsToLoad) {
                ProgressCompleteEvent(this);
            }
        }

        void AttachCellItemListeners(Cell cell) {
            cell.CellItemLoaded += HandleCellItemLoaded;
            cell.CellItemLoadFailed += HandleCellItemLoadFailed;
        }

        void RemoveCellItemListeners(Cell cell) {
            cell.CellItemLoaded -= HandleCellItemLoaded;
            cell.CellItemLoadFailed -= HandleCellItemLoadFailed;
        }
        #endregion

        #region expansions

        /// <summary>
        /// Parents the new instance under the current _boardView, so the next ReloadData destroys
        /// it together with the view. It needs ReloadData to have created the view first.
        /// </summary>
        GameObject InstantiateBoardElementForCell(ICellMessage cellMessage) {
            GameObject cell = (GameObject)Instantiate(CellWrapperPrefab(cellMessage));
            cell.transform.parent = _boardView.transform;
            return cell;
        }

        /// <summary>
        /// Override point that lets subclasses pick a different prefab per cell message.
        /// </summary>
        protected virtual GameObject CellWrapperPrefab(ICellMessage cellMessage) {
            return _cellPrefab;
        }

        #endregion

        #region stats

        /// <summary>
        /// Counts the keys in the model's user expansion data.
        /// </summary>
        public virtual int getNumberOfUserExpansions() {
            return Model.UserExpansions.data.Keys.Count;
        }

        //Used to calculate city population
        public virtual int getNumberOfPopulation() {
            return 0;
        }
    
        /// <summary>
        /// Looks up the expansion by id in the shared expansion list and grows the grid by its
        /// integer bounding rectangle.
        /// </summary>
        public void HandleOnExpansionAdded(int expansionId ) 
        {
            IExpansionMessage expansion = Singleton<SharedExpansionList>.Instance.GetExpansionById(expansionId);
            Grid.ExpandWithBoundingRect(expansion.BaseExpansion.IntBoundingRect);
        }

        #endregion [stats]

        #region Datasource Protocol

        public bool IsCellPlacementValid(Cell cell) {
            return this.Grid.IsObjectPlacementValid(cell);
        }

        /// <summary>
        /// The cell's rect is shifted by half a unit on both axes before the containment test.
        /// Example: a rect at (2, 3) of size 2x1 is tested as (2.5, 3.5) of size 2x1, and it must
        /// lie fully inside the model's rect.
        /// </summary>
        public bool IsCellInsideModelBoundaries(Cell cell) {
            Rect boundingRect = cell.GetBoundingRect(0);
            Vector2 halfValue = new Vector2(0.5f, 0.5f);
            boundingRect.position = boundingRect.position + halfValue;
            return Model.BoundingRect.floatRect.Contains(boundingRect);
        }

        /// <summary>
        /// Rounds the position to a grid point and tests a 1x1 object on layer 0 at that point.
        /// </summary>
        public bool IsPositionValid(Vector3 position) {
            IntVector2 gridPosition = GetBoardPoint(position);
            GridObject gridObject = new GridObject(gridPosition, 0, IntVector2.One);
            return this.Grid.IsObjectPlacementValid(gridObject);
        }

        public Vector3 GetCellPositionInModelSpace(Cell cell) {
            return Grid.GetObjectPositionInGrid(cell);
        }

        public float GetCellDistanceToCenter(Cell cell) {
            return Vector3.Distance(BoardCenter, cell.transform.position);
        }

        /// <summary>
        /// The sphere radius is half a slot's diagonal. Example: SlotSize 1 gives 0.707, and with
        /// the 0.01 buffer the cast starts 0.717 below the cell's grid point and sweeps 0.717
        /// upward through it. Hits without a Cell component, or that IsAdjacentToCell rejects, are
        /// dropped.
        /// </summary>
        public Cell[] GetCellsAdjacentToCell(Cell cell) {
            //hacky way to get just the adjacent cells, but I think works
            float size = (Mathf.Sqrt(2) * Grid.SlotSize) * 0.5f;
            float buffer = 0.01f;
            float radius = size + buffer;
            Vector3 pos = new Vector3(cell.GridPosition.x, 0, cell.GridPosition.y);
            Vector3 testPoint = pos + Vector3.down * radius;

            Ray ray = new Ray(testPoint, Vector3.up);
            int layers = _adjacencyCheckLayers.value;
            RaycastHit[] hits = Physics.SphereCastAll(ray, size, radius, layers);

            if (hits.Length == 0) {
                return new Cell[0];
            }
        
            List<Cell> cells = new List<Cell>();

            foreach (RaycastHit hit in hits) {
                GameObject go = hit.collider.gameObject;
                Cell hitCell = go.GetComponent<Cell>();
                if (hitCell == null || !cell.IsAdjacentToCell(hitCell)) {
                    continue;
                }
                cells.Add(hitCell);
            }
            return cells.ToArray();
        }

        /// <summary>
        /// The ray starts 10 units below the position and runs 11 units, so it finds colliders from
        /// 10 below to 1 above it. It returns the hit object's Cell component, or null when nothing
        /// is hit.
        /// </summary>
        public Cell GetCellAtPosition(Vector3 position) {
            float radius = 1f;
            float length = 10f;
            Vector3 testPoint = position + Vector3.down * length;

            Ray ray = new Ray(testPoint, Vector3.up);

            RaycastHit hit;
            if (!Physics.Raycast(ray, out hit, length + radius, _adjacencyCheckLayers)) {
                return null;
            }

            GameObject go = hit.collider.gameObject;
            return go.GetComponent<Cell>();
        }

        /// <summary>
        /// Keeps only slots that are valid and empty, and returns their world positions. The layer
        /// argument is passed straight to the grid.
        /// </summary>
        public Vector3[] GetFreePositionsAdjacentToCell(Cell cell, int layer = 0)
        {
            List<Vector3> positions = new List<Vector3>();
            List<IGridSlot> slots = Grid.GetSlotsAdjacentToObject(cell, layer);
            foreach (IGridSlot slot in slots) {
                if (slot.ContainsObject || !slot.IsValid) {
                    continue;
                }
                positions.Add(slot.TransformPosition);
            }
            return positions.ToArray();
        }

        /// <summary>
        /// Same filtering as for a cell, but applied around a 1x1 object at the position rounded to
        /// the grid.
        /// </summary>
        public Vector3[] GetFreePositionsAdjacentsToPosition(Vector3 position)
        {
            IntVector2 gridPos = IntVector2.Of(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.z));
            GridObject pointToUses = new GridObject(gridPos, 0, IntVector2.One);

            List<Vector3> positions = new List<Vector3>();
            List<IGridSlot> slots = Grid.GetSlotsAdjacentToObject(pointToUses);
            foreach (IGridSlot slot in slots) {
                if (slot.ContainsObject || !slot.IsValid) {
                    continue;
                }
                positions.Add(slot.TransformPosition);
            }
            return positions.ToArray();
        }

        /// <summary>
        /// Returned positions follow the order of the grid's slot list.
        /// </summary>
        public Vector3[] GetPositionsOccupiedByCell(Cell cell)
        {
            List<IGridSlot> slots = Grid.GetSlotsOccupiedByObject(cell);
            Vector3[] positions = new Vector3[slots.Count];
            for (int i = 0; i < slots.Count; i++) {
                positions[i] = slots[i].TransformPosition;
            }
            return positions;
        }

        /// <summary>
        /// Wraps the cell in a CellModelGridObject, so the occupancy comes from that wrapper rather
        /// than from the cell used as a grid object directly.
        /// </summary>
        public Vector3[] GetPositionsOccupiedByCellModel(Cell cell) {
            CellModelGridObject gridObject = new CellModelGridObject(cell);
            List<IGridSlot> slots = Grid.GetSlotsOccupiedByObject(gridObject);
            Vector3[] positions = new Vector3[slots.Count];
            for (int i = 0; i < slots.Count; i++) {
                positions[i] = slots[i].TransformPosition;
            }
            return positions;
        }

        /// <summary>
        /// Searches rings of growing distance, starting at 1, and returns the first free valid slot
        /// in list order. The search gives up with null once the cell's rect grown by the current
        /// distance contains the whole model rect.
        /// </summary>
        public Vector3? GetNearestFreePositionFromCell(Cell cell)
        {
            int increment = 1;
            Rect movedRect = cell.GetBoundingRect(increment);
            while(!movedRect.Contains(Model.BoundingRect.floatRect)){
                List<IGridSlot> slots = Grid.GetSlotsAdjacentToObject(cell, increment, true);
                foreach (IGridSlot slot in slots) {
                    if (!slot.ContainsObject && slot.IsValid) {
                        return slot.TransformPosition;
                    }
                }
                increment++;
                movedRect = cell.GetBoundingRect(increment);
            }
            return null;
        }

        /// <summary>
        /// If the rounded 1x1 spot is already valid, the original unrounded point is returned.
        /// Otherwise rings are searched from distance 0 up to the smaller model dimension; for
        /// example, a 20x12 board searches distances 0 to 11.
        /// </summary>
        public Vector3? GetNearestFreePositionFromPoint(Vector3 point)
        {
            IntVector2 gridPos = IntVector2.Of(Mathf.RoundToInt(point.x), Mathf.RoundToInt(point.z));
            GridObject objectToUse = new GridObject(gridPos, 0, IntVector2.One);

            if (Grid.IsObjectPlacementValid(objectToUse)) {
                return point;
            }

            int increment = 0;
            while(increment < Model.BoundingRect.width && increment < Model.BoundingRect.height){
                List<IGridSlot> slots = Grid.GetSlotsAdjacentToObject(objectToUse, increment, true);
                foreach (IGridSlot slot in slots) {
                    if (!slot.ContainsObject && slot.IsValid) {
                        return slot.TransformPosition;
                    }
                }
                increment++;
            }
            return null;
        }

        public bool IsAlreadyPurchasedCell(Cell cell)
        {
            return Model.IsAlreadyPurchasedCell(cell.CellId);
        }

        #endregion


        #region Element Protocol

        public void CellWillMoveToPosition(Cell cell, TransformData fromTransform, TransformData toTransform) {
            OnCellTransformWillChange(cell, fromTransform, toTransform);
        }

        /// <summary>
        /// The model is updated by cell id and the grid occupancy refreshed before the "Did" event,
        /// so listeners see the new state.
        /// </summary>
        public void CellDidMoveToPosition(Cell cell, TransformData fromTransform, TransformData toTransform) {

            Model.SetCellPosition(cell.CellInfo.BaseCell.cellId, toTransform.position, toTransform.rotation);
            Grid.ObjectPlacedOnGrid(cell);
            OnCellTransformDidChange(cell, fromTransform, toTransform);
        }

        #endregion 
    
        #region Unit Functions
        /// <summary>
        /// The cell leaves the board only if the model accepted storing it; otherwise nothing
        /// changes and false is returned.
        /// </summary>
        public bool StoreCell(Cell cell)
        {
            if (Model.StoreCell(cell.CellId)) {
                RemoveCell(cell);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false with no side effects when the cell is not sellable or its item has no
        /// board-item entry. Otherwise it credits the selling price as cash, queues a sell change
        /// event and removes the cell.
        /// </summary>
        public bool SellCell(Cell cell)
        {
            //Cells that can't be sold
            if (!cell.CanSellEditableItem()) {
                return false;
            }
            CellBoardItemList cellItemList = CellBoardItemList.Instance;
            if (!cellItemList.ContainsKey(cell.item.ItemId)) {
                return false;
            }
            
            ICellBoardItemMessage cellItemMessage = cellItemList[cell.item.ItemId];
            CurrencyManager.Instance.AddCurrency(cellItemMessage.CellBoardItem.sellingPrice, CurrencyManager.CurrencyType.CASH);

            SellCellChangeEventMessage message = new SellCellChangeEventMessage(cell.CellId);
            ChangeEventController.Instance.AddChangeEvent(message);
            RemoveCell(cell);

            return true;
        }

        #region New Cell Data Controller
        /// <summary>
        /// Requires a non-null cell whose item is known to both ItemList and CellBoardItemList. An
        /// item held in storage passes even when the user cannot afford it.
        /// </summary>
        public virtual bool CanAddCell(Cell cell)
        {
            if (cell == null) {
                return false;
            }

            IItemMessage item = Singleton<ItemList>.Instance.LoadById(cell.item.ItemId);

            if (item == null) {
                return false;
            }

            CellBoardItemList cellItemList = CellBoardItemList.Instance;
            if(!cellItemList.ContainsKey(cell.item.ItemId)){
                return false;
            }

            ICellBoardItemMessage cellItemMessage = cellItemList[cell.item.ItemId];
            bool canAfford = CurrencyManager.Instance.CheckIfUserCanAfford(cellItemMessage);

            if (!BoardStorageManager.Instance.HasItem(cell.item.ItemId) && !canAfford) {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// The static tileId must be set before the mode is enabled. Listeners are the matching
        /// components on this GameObject.
        /// </summary>
        public void EnterGroundEditMode(int itemId)
        {
            GroundEditMode.tileId = itemId;
            IGameModeListener[] listeners = GetComponents<IGameModeListener<GroundEditMode>>();
            GameModeManager.Instance.EnableGameMode<GroundEditMode>(listeners);
            
        }

        /// <summary>
        /// If the cell's position finder returns no transform, the cell keeps the position and
        /// rotation it was created with. The callback runs only for a non-null cell. The cell is
        /// not added to the model here; that is done by AddCell.
        /// </summary>
        public void CreateCell(int itemId, Action<Cell> creationCallback)
        {
            Cell cell = CreateCell(itemId);
            if (cell != null) {
                TransformData? dataResults = cell.BoardPositionFinder.GetRecommendedPointForNewItem(cell, this);
                if (dataResults != null) {
                    cell.transform.position = dataResults.Value.position;
                    cell.transform.rotation = dataResults.Value.rotation;
                    cell.UpdatePivot();
                }

                creationCallback(cell);
            }
        }

        /// <summary>
        /// Builds a cell with id NextCellId that is not yet registered in the model or the grid.
        /// </summary>
        public Cell CreateCell(int itemId, Vector3 position=new Vector3(), Quaternion rotation=new Quaternion())
        {
            if (cellMessageType == null) {
                return null;
            }
            ICellMessage cellMessage = (ICellMessage)Activator.CreateInstance(cellMessageType.Type);
            cellMessage.BaseCell.cellId = NextCellId;
            cellMessage.BaseCell.Position = position;
            cellMessage.BaseCell.Rotation = rotation;
            cellMessage.BaseCell.itemId = itemId;

            GameObject cloneInstance = InstantiateBoardElementForCell(cellMessage);
            Cell cell = cloneInstance.GetComponent<Cell>();
            cell.InitWithMessage(cellMessage, this, this);

            return cell;
        }

        protected virtual void PurchaseCell(ICellBoardItemMessage cellItemMessage)
        {
            CurrencyManager.Instance.SpendCurrency(cellItemMessage);
        }

        /// <summary>
        /// Stored items go back on the board without a charge: an unstore change event is queued
        /// and storage is decremented. Anything else is a new purchase: an add change event is
        /// queued, currency is spent and the purchase is recorded. Server coordinates are rounded
        /// to whole numbers for the change events.
        /// </summary>
        public virtual bool AddCell (Cell cell)
        {
            if (!CanAddCell(cell)) {
                return false;
            }

            Vector3 pos = GetCellPositionInModelSpace(cell);
            Vector3 serverPosition = CellBoardExtensions.ClientToServerVector(pos);
            int serverRotation = CellBoardExtensions.ClientToServerRotation(cell.transform.localRotation);
            cell.CellInfo.BaseCell.Position = pos;
            cell.CellInfo.BaseCell.Rotation = cell.transform.localRotation;

            bool newPurchase = false;
            // Reparenting keeps the world transform, so cells created elsewhere join the current
            // view in place.
            if (cell.transform.parent != _boardView.transform) {
                cell.transform.SetParent(_boardView.transform, true);
            }

            Model.AddCell(cell.CellInfo);
            Grid.ObjectPlacedOnGrid(cell);

            // Raising the highest id makes NextCellId move past this cell.
            if(cell.CellId > _highestCellId){
                _highestCellId = cell.CellId;
            }

            if(BoardStorageManager.Instance.HasItem(cell.item.ItemId)){
                UnstoreCellChangeEventMessage message = new UnstoreCellChangeEventMessage(cell.CellId,  Mathf.RoundToInt(serverPosition.x), Mathf.RoundToInt(serverPosition.z), Mathf.RoundToInt(serverRotation), cell.item.ItemId);
                ChangeEventController.Instance.AddChangeEvent(message);
                BoardStorageManager.Instance.UnstoreItem(cell.item.ItemId);
            } else {
                AddCellChangeEventMessage message = new AddCellChangeEventMessage(cell.CellId,  Mathf.RoundToInt(serverPosition.x), Mathf.RoundToInt(serverPosition.z), Mathf.RoundToInt(serverRotation), cell.item.ItemId);
                ChangeEventController.Instance.AddChangeEvent(message);

                CellBoardItemList cellItemList = CellBoardItemList.Instance;
                ICellBoardItemMessage cellItemMessage = cellItemList[cell.item.ItemId];
                PurchaseCell(cellItemMessage);
                Model.AddPurchasedItem(cell.item.ItemId);
                newPurchase = true;
            }

            cell.RefreshCellItem(false);

            OnCellAddedToBoard(cell);

            // GainItemEvent is broadcast only for new purchases whose cell is not under
            // construction; the place and board-change events are broadcast for every successful
            // add.
            if (newPurchase && !cell.IsUnderConstruction()) {
                EventManager.BroadcastEvent(new GainItemEvent(cell.item.ItemId, 1));
            }

            EventManager.BroadcastEvent(new PlaceItemEvent(cell.item.ItemId));
            EventManager.BroadcastEvent(new ItemAddedOrRemovedFromBoardEvent(cell.item.ItemId));
            return true;
        }

        /// <summary>
        /// Frees the grid slots, raises the static removal event, removes the cell from the model,
        /// then broadcasts the item change.
        /// </summary>
        public void RemoveCell(Cell cell)
        {
            Grid.ObjectRemovedFromGrid(cell);
            OnCellRemovedFromBoard(cell);
            var itemEvent = new ItemAddedOrRemovedFromBoardEvent(cell.item.ItemId);
            Model.RemoveCell(cell.CellId);
            EventManager.BroadcastEvent(itemEvent);
        }
        #endregion
        #endregion
        #region position Utility

        /// <summary>
        /// Mathf.RoundToInt rounds .5 values to the nearest even integer, so x = 2.5 maps to 2 and
        /// x = 3.5 maps to 4.
        /// </summary>
        public IntVector2 GetBoardPoint(Vector3 position)
        {
            return IntVector2.Of(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.z));
        }

        /// <summary>
        /// Casts along the camera's forward direction against all layers and snaps the first entry
        /// of the hit array to the board. It falls back to BoardCenter when nothing is hit.
        /// </summary>
        public Vector3 GetBoardLookatPosition(Camera camera) 
        {
            RaycastHit[] hits = Physics.RaycastAll(camera.transform.position, camera.transform.forward);
            if (!hits.IsEmpty()) {
                RaycastHit hit = hits.GetFirst();
                IntVector2 point = GetBoardPoint(hit.point);
                return new Vector3(point.x, 0, point.y);
            }
            return BoardCenter;
        }
        #endregion
    }
}
