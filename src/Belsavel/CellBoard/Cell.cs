/*
 * Binds one board cell's scene object to its shared-board record (CellInfo), the item it shows, a
 * data source that judges placement, and a listener that commits moves, stores, sales and
 * removals. InitWithMessage must run first: it stores the data source and listener, hooks the
 * item's load events and calls RefreshCellItem, which sets up the item, position, pivot, collider,
 * item-defined components and entities. Moves go through UpdatePosition or CommitPosition, which
 * check with the data source, snap to model space and raise will-change and did-change
 * notifications on both sides of the move. Static lookups turn shared-board records into live
 * cells through CellRegistry, and DestroyCell is the common exit for store, sell and remove.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LINQ = System.Linq.Enumerable;

using TypeReferences;
using Belsavel.Core;
using Belsavel.Core.MeshMerge;
using Belsavel.Events;
using Belsavel.Items;
using Belsavel.InputHandling;

namespace Belsavel.CellBoard
{
    [RequireComponent(typeof(Collider))]
    public class Cell : MonoBehaviour, IEditableGridItem 
    {
        /// <summary>
        /// Maximum angle in degrees between this cell's forward direction and the direction to
        /// another cell for IsFacingCell to return true.
        /// </summary>
        private const float kLookAngleThreshold = 45;
        public static string kCellLayerName = "Cells";

        public delegate void CellCallback(Cell sender);
        public delegate void CellTransformCallback(Cell cell, TransformData fromTransform, TransformData toTransform);

        /// <summary>
        /// Every event starts with an empty delegate, so each can be raised without a null check
        /// even when nothing has subscribed.
        /// </summary>
        public event CellCallback CellDidAwake = delegate{};
        public event CellCallback CellItemLoaded = delegate{};
        public event CellCallback CellItemLoadFailed = delegate{};
        public event CellTransformCallback CellTransformWillChange = delegate{};
        public event CellTransformCallback CellTransformDidChange = delegate{};
        public event CellCallback CellItemRefreshed = delegate{};
        public static event Action CellColliderRemoved = delegate{};
        public static event CellCallback CellBuildingFinalized = delegate{};
        public event CellCallback CellWillBeDestroyed = delegate{};

        [SerializeField] protected ICellMessage _cellInfo = null;
        public ICellMessage CellInfo
        {
            get { return _cellInfo; }
            private set { _cellInfo = value; }
        }

        public Vector3 Position
        {
            get { return CellInfo.BaseCell.Position; }
        }

        public Quaternion Rotation
        {
            get { return CellInfo.BaseCell.Rotation; }
        }
            
        public CellItem item;
        public Transform pivot;
        
        /// <summary>
        /// Both stay null until InitWithMessage gets a non-null data source and an item;
        /// DestroyCell sets them back to null.
        /// </summary>
        ICellDataSource _datasource = null;
        ICellListener _listener = null;
        /// <summary>
        /// Set back to true by every RefreshCellItem, so CellDidAwake fires on the first item load
        /// after each refresh, not only once per object.
        /// </summary>
        bool _cellItemFirstLoad = true;

        MeshMergeController _meshMergeController = null;

        // keep track of all behaviours attached to this cell from CellItem
        HashSet<Component> _cellItemDefinedBehaviours = null;
        
        /// <summary>
        /// Set only by RemoveItem and read by IsItemRemoved.
        /// </summary>
        bool _itemRemoved = false;

        [DisableInspectorOnPlay]
        [ClassImplements(typeof(IBoardPositionFinder))]
        [SerializeField] 
        private TypeReferences.ClassTypeReference _positionFinderType;
        
        public IBoardPositionFinder BoardPositionFinder
        {
            get 
            {
                // A type from BoardPositionFinderMap wins over the serialized choice and is
                // written into the serialized field, so it also stays in effect for later reads.
                Type finderType = BoardPositionFinderMap.GetFinderTypeForCell(this);

                if (finderType != null)
                {
                    _positionFinderType.Type = finderType;
                }

                if (_positionFinderType == null || _positionFinderType.Type == null)
                {
                    return BoardPositionFinderRegistry.GetNullFinder();
                }
                else
                {
                    return BoardPositionFinderRegistry.GetFinder(_positionFinderType.Type);
                }
            }
        }

        /// <summary>
        /// Wraps the single record in an array so the same registry check as the list lookups
        /// applies; returns null if the board has no such record or no live cell is registered for
        /// it.
        /// </summary>
        public static Cell GetCellWithCellId(ulong cellId)
        {
            var cellMessage = Singleton<SharedBoard>.Instance.GetCellById(cellId);
            if (cellMessage == null)
                return null;
            return GetFirstValidCell(new ICellMessage[] {cellMessage});
        }
        
        public static Cell GetCellWithItemId(int itemId)
        {
            var cellMessageList = Singleton<SharedBoard>.Instance.GetCellsWithItemId(itemId);
            return GetFirstValidCell(cellMessageList);
        }
        
        public static Cell GetCellWithBaseItemId(int itemId)
        {
            var cellMessageList = Singleton<SharedBoard>.Instance.GetCellsWithBaseItemId(itemId);
            return GetFirstValidCell(cellMessageList);		
        }

        public static Cell GetCellWithCategory(int category, int subcategory = 0)
        {
            var cellMessageList = Singleton<SharedBoard>.Instance.GetCellsWithItemCategory(category, subcategory);
            return GetFirstValidCell(cellMessageList);
        }
        
        public static Cell[] GetCellsWithCategory(int category, int subcategory = 0)
        {
            var cellMessageList = Singleton<SharedBoard>.Instance.GetCellsWithItemCategory(category, subcategory);
            return GetValidCells(cellMessageList);		
        }
        
        // if we fetch a ICellMessage but the one we fetched is not there anymore, try to find the first that was found
        protected static Cell GetFirstValidCell(ICellMessage[] cellMessageList)
        {
            Cell cell = null;
            foreach (var cellMessage in cellMessageList) 
            {
                ulong cellId = cellMessage.BaseCell.cellId;
                cell = CellRegistry.Instance.GetCellById(cellId);
                
                if (cell != null) 
                {
                    return cell;
                }
            }

            return null;
        }
        
        // if we fetch ICellMessage but the one we fetched is not there anymore, return all cells that were found
        protected static Cell[] GetValidCells(ICellMessage[] cellMessageList)
        {
            var cells = new List<Cell>();
            foreach (var cellMessage in cellMessageList) 
            {
                ulong cellId = cellMessage.BaseCell.cellId;
                var cell = CellRegistry.Instance.GetCellById(cellId);
                
                cells.AddIfNotNull(cell);
            }
            
            return cells.ToArray();
        }

        /// <summary>
        /// Comparison for sorting, such as List.Sort: cells nearer the center come first; both
        /// cells need a data source.
        /// </summary>
        public static int CompareCellsByDistanceToBoardCenter(Cell a, Cell b)
        {
            return a.GetDistanceToCenter().CompareTo(b.GetDistanceToCenter());
        }
        
        /// <summary>
        /// CellInfo is stored even when setup stops early for a null data source or missing item;
        /// such a cell gets no load events or refresh, and CommitPosition returns false for it.
        /// </summary>
        public void InitWithMessage(ICellMessage cellMessage, ICellDataSource cellDataSource, ICellListener listener)
        {
            CellInfo = cellMessage;
            if (cellDataSource == null)
                return;

            if(item == null)
                return;

            _datasource = cellDataSource;
            _listener = listener;
            
            item.CellItemLoaded += OnCellItemLoaded;
            item.CellItemLoadFailed += OnCellItemLoadFailed;

            // Tracking starts empty here, so the first refresh has nothing to remove.
            _cellItemDefinedBehaviours = new HashSet<Component>();
            
            // Applies the layer to the whole hierarchy, including children that are already
            // present.
            this.gameObject.SetLayerRecursively(LayerMask.NameToLayer(CellItemLayer()));
			RefreshCellItem(true);
        }

        /// <summary>
        /// The order matters: the item must be set up before ResetPosition, because the pivot and
        /// collider read item.Size, and before behaviours and entities, which read item.ItemInfo.
        /// </summary>
        public virtual void RefreshCellItem(bool resetPosition=true)
        {
	        item.SetupWithCell(this);
            SetObjectName();
            if(resetPosition) {
                ResetPosition();
            }
            RefreshItemBehaviors();
            // Fetched again on each refresh and null when the object has no MeshMergeController.
            _meshMergeController = gameObject.GetComponent<MeshMergeController>();

            ConfigureEntities();
            _cellItemFirstLoad = true;
            CellItemRefreshed(this);
        }

        /// <summary>
        /// Adds the components the item lists and destroys any component added by an earlier
        /// refresh that the item no longer lists. If the cell is no longer on the shared board,
        /// nothing is attached, and the old tracked components are dropped from tracking without
        /// being destroyed.
        /// </summary>
        public void RefreshItemBehaviors() 
        {
	        var itemDefinedBehavioursVerified = new HashSet<Component>();
	        if (Singleton<SharedBoard>.Instance.GetCellById(_cellInfo.BaseCell.cellId) != null)
	        {
		        // attach ItemBehaviours
		        itemDefinedBehavioursVerified = AttachItemBehaviours();

		        // verify all cellItemDefinedBehaviours are in itemDefinedBehavioursVerified
		        foreach (var behaviour in _cellItemDefinedBehaviours)
		        {
			        // Null entries are skipped because a tracked component may already have been
			        // destroyed elsewhere.
			        if (behaviour != null && !itemDefinedBehavioursVerified.Contains(behaviour))
			        {
				        Destroy(behaviour);
			        }
		        }
	        }
	        _cellItemDefinedBehaviours = itemDefinedBehavioursVerified;
        }
        
        /// <summary>
        /// A cell in build state uses the subclass's building prefab. Otherwise it uses the item's
        /// prefabName, and if that is empty it falls back to a name built from the base item id of
        /// an upgrade chain.
        /// </summary>
        public virtual string CellItemPrefabName(int itemId) 
        {
            if (IsInBuildState)
            {
                return DefaultBuildingStatePrefabName(itemId);
            }
            else
            {
                ICellBoardItemMessage itemInfo = Singleton<CellBoardItemList>.Instance.LoadById(itemId);
                var itemName = itemInfo.CellBoardItem.prefabName;
                if (string.IsNullOrEmpty(itemName))
		        {
                    itemName = DefaultItemPrefabName(Singleton<ItemUpgradeManager>.Instance.BaseItemId(itemId));
                }
                return itemName;
            }
        }

        /// <summary>
        /// For example, id 12 gives "item_12"; zero or negative ids give null.
        /// </summary>
        public virtual string DefaultItemPrefabName(int itemId)
        {
            if (itemId <= 0)
            {
                return null;
            }
            else
            {
                return "item_" + itemId;
            }
        }

        public virtual string CellItemLayer()
        {
            return kCellLayerName;
        }

        void SetObjectName() 
        {
            if(item == null)
                return;
        }
        
        /// <summary>
        /// Returns the components that GetOrAddComponentsFromStringArray returns for the filtered
        /// names, or an empty set when there is no item, no item info or no filtered list, so
        /// RefreshItemBehaviors always gets a set.
        /// </summary>
        private HashSet<Component> AttachItemBehaviours()
        {
            if (item == null || item.ItemInfo == null)
            {
                return new HashSet<Component>();
            }                

            ICellBoardItemMessage itemInfo = item.ItemInfo;
            string[] behaviours = FilteredItemBehaviours(itemInfo.CellBoardItem.behaviours);
            if (behaviours == null)
            {
                return new HashSet<Component>();
            }

            var addedBehaviours = this.gameObject.GetOrAddComponentsFromStringArray(behaviours);
            return new HashSet<Component>(addedBehaviours);
        }
        
        /// <summary>
        /// Adds and sets up a MultiEntityItem only for a finished cell that is still on the shared
        /// board and whose item defines at least one entity; cells that are being built are
        /// skipped.
        /// </summary>
        void ConfigureEntities()
        {
            if ((item == null) || (item.ItemInfo == null) || (CellInfo.BaseCell.IsBeingBuilt()))
            {
                return;
            }

            if (Singleton<SharedBoard>.Instance.GetCellById(_cellInfo.BaseCell.cellId) != null)
            {
                ICellBoardItemMessage itemInfo = item.ItemInfo;
                if (
                    itemInfo.CellBoardItem.Entities != null
                    && itemInfo.CellBoardItem.Entities.Length != 0
                    )
                {
                    var mei = this.gameObject.GetOrAddComponent<MultiEntityItem>();
                    mei.InitializeWithEntities(itemInfo.CellBoardItem.Entities);
                }
            }
        }

        /// <summary>
        /// When the cell is not being built, the list passes through unchanged, including null.
        /// While it is being built, the result always starts with CellBuildingBehaviour and adds
        /// only names that resolve to a type marked ShouldAttachWhileBuilding true; names that
        /// Type.GetType cannot resolve are left out.
        /// </summary>
        protected virtual string[] FilteredItemBehaviours(string[] prefilterBehaviours)
        {
            if (!CellInfo.BaseCell.IsBeingBuilt())
                return prefilterBehaviours;
            
            var filteredBehaviours = new List<string>();
            filteredBehaviours.Add(typeof(CellBuildingBehaviour).FullName);
            foreach (var behaviourName in prefilterBehaviours ?? new string[0])
            {
                var behaviour = Type.GetType(behaviourName);
                if (behaviour != null)
                {
                    var attribute = behaviour.GetAttribute<ShouldAttachWhileBuildingAttribute>();
                    if (attribute != null && attribute.ShouldAttachWhileBuilding)
                    {
                        filteredBehaviours.Add(behaviourName);
                    }
                }
            }
            return filteredBehaviours.ToArray();
        }

        /// <summary>
        /// Unsubscribes from the item so its events no longer reach this destroyed cell, then
        /// raises the static collider-removed event.
        /// </summary>
        void OnDestroy()
        {
            if (item != null)
            {
                item.CellItemLoaded -= OnCellItemLoaded;
                item.CellItemLoadFailed -= OnCellItemLoadFailed;
            }
            CellColliderRemoved();
        }

        void OnCellItemLoaded()
        {
            // CellDidAwake comes before CellItemLoaded on the first load after a refresh.
            if (_cellItemFirstLoad)
            {
                CellDidAwake(this);
                _cellItemFirstLoad = false;
            }
            CellItemLoaded(this);
        }

        void OnCellItemLoadFailed()
        {
            CellItemLoadFailed(this);
        }

        /// <summary>
        /// Uses the transform referenced by a TransformHolder on the loaded item when one exists,
        /// and falls back to the cell's own transform.
        /// </summary>
        public Transform Anchor {
            get {
                var holder = item.LoadedItem.GetComponent<TransformHolder>();
                if (holder != null) {
                    return holder.transformRef;
                }
                return transform;
            }
        }

        /// <summary>
        /// Offset from the cell origin to the center of the item's footprint, measured in whole
        /// tiles from the first tile. For a 3x2 item the halves are 1 and 0.5, giving (1,0,0.5) at
        /// 0 degrees, (-1,0,0.5) at 90, (-1,0,-0.5) at 180 and (1,0,-0.5) at 270. The sign flips
        /// follow each quarter turn.
        /// </summary>
        protected virtual Vector3 PivotLocalPosition()
        {
            float halfSizeX, halfSizeY, rotation;
            halfSizeX = ((float)item.Size.x-1.0f)/2.0f;
            halfSizeY = ((float)item.Size.y-1.0f)/2.0f;
            rotation = (float)PivotRotation ();

            if (rotation >= 270.0f)
            {
                halfSizeY = -(halfSizeY);
            } else if (rotation >= 180.0f)
            {
                halfSizeX = -(halfSizeX);
                halfSizeY = -(halfSizeY);
            } else if (rotation >= 90.0f)
            {
                halfSizeX = -(halfSizeX);
            }

            return new Vector3(halfSizeX, 0.0f, halfSizeY);
        }

        int PivotRotation()
        {
            // Euler y lies in [0,360), but rounding can give 360, for example from 359.7; the
            // modulo folds that back to 0.
            int real = Mathf.RoundToInt(transform.localRotation.eulerAngles.y);
            real %= 360;
            return real;
        }

        /// <summary>
        /// Sets the world position and rotation first, then uses CommitPosition to validate and
        /// snap them, or to revert them.
        /// </summary>
        public bool UpdatePosition(Vector3 position, Quaternion rotation)
        {
            transform.position = position;
            transform.rotation = rotation;
            return CommitPosition();
        }

        /// <summary>
        /// Returns true only when a valid placement actually moves the cell. An invalid placement,
        /// or one that ends where the record already is, snaps back to the stored position and
        /// returns false without notifying anyone.
        /// </summary>
        public bool CommitPosition()
        {
            if (gameObject == null)
            {
                return false;
            }

            if (_datasource == null) {
                return false;
            }
            // Check the validity of the current cell position
            if (_datasource.IsCellPlacementValid(this) == false) 
            {
                ResetPosition();
                return false;
            }

            // snap the cell to the boundary of the model
            Vector3 positionInModelSpace = _datasource.GetCellPositionInModelSpace(this);

            // The "from" side is the position stored in the record, not the current transform, so
            // a drag that returns to its start counts as no change.
            var fromTransform = new TransformData(CellInfo.BaseCell.Position, CellInfo.BaseCell.Rotation);
            var toTransform = new TransformData(positionInModelSpace, transform.rotation);

            // if the cell ended up in the same position, don't do anything
            if (fromTransform.Equals(toTransform))
            {
                ResetPosition();
                return false;
            }

            // notify listeners something is about to change
            if (_listener != null)
                _listener.CellWillMoveToPosition(this, fromTransform, toTransform);
            // The will-change notifications go out before the transform changes, so handlers still
            // see the old position on the object.
            CellTransformWillChange(this, fromTransform, toTransform);

            // move the cell to its new position
            transform.localPosition = positionInModelSpace;
            // The pivot and collider are rebuilt after the move because the footprint offset
            // depends on the current rotation.
            UpdatePivot();
            SetObjectName();

            // notify listeners something changed
            if (_listener != null)
                _listener.CellDidMoveToPosition(this, fromTransform, toTransform);
            CellTransformDidChange(this, fromTransform, toTransform);

            return true;
        }

        // Reset the cell to its initial position in case of invalid placement
        public void ResetPosition()
        {
            transform.localPosition = CellInfo.BaseCell.Position;
            transform.localRotation = CellInfo.BaseCell.Rotation;
            UpdatePivot();
        }

        // Called whenever the cell is moved, resets the pivot point.
        public void UpdatePivot()
        {
            pivot.localPosition = PivotLocalPosition();
            pivot.localRotation = Quaternion.identity;
            // The collider follows the pivot so that it covers the rotated footprint.
            SetupCollider();
        }

        /// <summary>
        /// Needs a BoxCollider on the object; the width and depth come from item.Size, not from the
        /// rotated Size property.
        /// </summary>
        protected virtual void SetupCollider()
        {
            var collider = gameObject.GetComponent<BoxCollider>();
            collider.size = new Vector3( item.Size.x, item.colliderHeight, item.Size.y);
            collider.center = pivot.localPosition;
        }
        
        public float GetItemColliderHeight()
        {
            return this.item.colliderHeight;
        }

        public void SetItemColliderHeight(float newHeight)
        {
            // Negative heights are clamped to 0, and the collider is rebuilt right away.
            this.item.colliderHeight = Mathf.Max(0, newHeight);
            UpdatePivot();
        }

        /// <summary>
        /// Copies the given box and shifts its center by the footprint offset. A later UpdatePivot
        /// replaces it with the item-sized box from SetupCollider.
        /// </summary>
        public void SetItemBoundingVolume(BoxCollider newCollider)
        {
            var collider = gameObject.GetComponent<BoxCollider>();
            collider.size = newCollider.size;
            collider.center = newCollider.center + PivotLocalPosition();
        }

        /// <summary>
        /// Recomputes the pivot and collider for the new orientation.
        /// </summary>
        private void OnObjectRotated(RotatableObject rotatableObject)
        {
            UpdatePivot();
        }

        /// <summary>
        /// With clamping on, a cell dragged outside the model is pulled back to its model-space x
        /// and z while its current height is kept.
        /// </summary>
        private void OnDragUpdated(DraggableObject draggableObject)
        {
            if (_datasource.ShouldCellsClampOnModel)
            {
                if (_datasource.IsCellInsideModelBoundaries(this) == false)
                {
                    Vector3 cellPositionInModelSpace = _datasource.GetCellPositionInModelSpace(this);
                    transform.position = new Vector3(cellPositionInModelSpace.x, transform.position.y, cellPositionInModelSpace.z);
                }
            }
        }

        public bool IsCellPlacementValid()
        {
            return _datasource.IsCellPlacementValid(this);
        }

        public bool IsItemPlacementValid () {
            return IsCellPlacementValid();
        }

        /// <summary>
        /// Rotation is refused while the cell is in preparation, being built or under construction.
        /// </summary>
        public virtual bool CanRotateCell()
        {
            if (_cellInfo.BaseCell.IsInPreparation)
            {
                return false;
            }

            if (IsBeingBuilt())
            {
                return false;
            }

            if (IsUnderConstruction())
            {
                return false;
            }

            return true;
        }
        
        public bool IsFacingCell(Cell cell)
        {
            // Uses the rotation stored in the record, not the live transform, so a rotation that
            // is not yet committed does not change the result.
            Vector3 front = CellInfo.BaseCell.Rotation * Vector3.forward;
            Vector3 distanceVector = cell.transform.position - this.transform.position;
            float angle = Vector3.Angle(distanceVector, front);
            
            return ((angle % 360) <= kLookAngleThreshold);
        }

        public bool IsAdjacentToCell(Cell cell)
        {
            return IGridObjectExtensions.IsAdjacentToGridObject(this, cell);
        }

        public Cell[] GetAdjacentCells()
        {
            return _datasource.GetCellsAdjacentToCell(this);
        }

        public Vector3[] GetFreeAdjacentPositions()
        {
            return _datasource.GetFreePositionsAdjacentToCell(this, 0);
        }

        public Vector3[] GetPositionsOccupied()
        {
            return _datasource.GetPositionsOccupiedByCell(this);
        }
        
        public Vector3[] GetPositionsOccupiedByModel()
        {
            return _datasource.GetPositionsOccupiedByCellModel(this);
        }

        public Vector3? GetNearestFreePosition()
        {
            return _datasource.GetNearestFreePositionFromCell(this);
        }

        /// <summary>
        /// The rectangle is on the x-z plane, with its corner half a tile before the position and
        /// grown by the distance on every side. For example, position (4,0,7), size 2x3 and
        /// distance 1 give x 2.5, y 5.5, width 4 and height 5.
        /// </summary>
        public Rect GetBoundingRect(int distanceToCell = 0)
        {
            var offset = Vector2.one * -0.5f;
            return new Rect(transform.position.x + offset.x-distanceToCell,
                            transform.position.z + offset.y-distanceToCell,
                            Size.x + 2*distanceToCell,
                            Size.y + 2*distanceToCell);
        }
        
        public bool ContainsPoint(Vector3 point)
        {
            return GetBoundingRect().Contains(new Vector2(point.x, point.z));
        }

        public bool PositionEquals(Vector3 position)
        {
            return transform.position.EqualsVector3(position);
        }

        public float GetDistanceToCenter()
        {
            return _datasource.GetCellDistanceToCenter(this);
        }

        /// <summary>
        /// Rounds the world x and z to the nearest tile.
        /// </summary>
        public IntVector2 GridPosition
        {
            get {
                int posx = Mathf.RoundToInt(transform.position.x);
                int posy = Mathf.RoundToInt(transform.position.z);

                return IntVector2.Of(posx, posy);
            }
        }
        
        /// <summary>
        /// An item missing from the item list counts as one tile. At odd quarter turns the
        /// footprint is swapped, so a 3x2 item at 90 degrees reports 2x3.
        /// </summary>
        public IntVector2 Size 
        {
            get {
                ICellBoardItemMessage itemInfo = Singleton<CellBoardItemList>.Instance.LoadById(CellInfo.BaseCell.itemId);
                if (itemInfo == null) {
                    return IntVector2.One;
                }

                int rotation = Mathf.RoundToInt (transform.localRotation.eulerAngles.y);
                if ((rotation % 180) != 0) {
                    return IntVector2.Of (itemInfo.CellBoardItem.Size.y, itemInfo.CellBoardItem.Size.x);
                }

                return itemInfo.CellBoardItem.Size;
            }
        }

        public int GridRotation { 
            get {
                return Mathf.RoundToInt (this.transform.localEulerAngles.y);
            }
        }

        public bool IsFullyBuilt() 
        {
            return CellInfo.BaseCell.IsReady();
        }

        public bool IsBeingBuilt() 
        {
            return CellInfo.BaseCell.IsBeingBuilt();
        }

        public bool IsUnderConstruction()
        {
            return CellInfo.BaseCell.IsConstructable;
        }

        /// <summary>
        /// True only for items with a positive build maturity whose record is currently being
        /// built.
        /// </summary>
        public virtual bool IsInBuildState
        {
            get {
                if (BuildMaturity <= 0)
                {
                    return false;
                }
                else if (IsBeingBuilt())
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reached from CellItemPrefabName whenever IsInBuildState is true; unless a subclass
        /// overrides it, that call throws.
        /// </summary>
        public virtual string DefaultBuildingStatePrefabName(int itemId)
        {
            throw new Exception("Subclass of Cell should implement DefaultBuildingStatePrefabName(int itemId)");
        }

	    public ulong CellId
	    {
	        get { return CellInfo.BaseCell.cellId; }
	    }
        
        /// <summary>
        /// Checks run in order: lock, preparation, being built, under construction, then the item
        /// must be in the item list and marked storable.
        /// </summary>
        public virtual bool CanStoreCell()
        {
            if (_cellInfo.BaseCell.IsLocked)
            {
                return false;
            }

            if (_cellInfo.BaseCell.IsInPreparation)
            {
                return false;
            }
            
            if (IsBeingBuilt())
            {
                return false;
            }

            if (IsUnderConstruction()) 
            {
                return false;
            }

            CellBoardItemList itemList = Singleton<CellBoardItemList>.Instance;
            if (!itemList.ContainsKey(item.ItemId))
            {
                return false;
            }

            ICellBoardItemMessage itemInfo = itemList[item.ItemId];
            if (!itemInfo.CellBoardItem.IsStorable)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The cell is destroyed only when the listener reports that it stored it; a refusal leaves
        /// the cell in place.
        /// </summary>
        public bool StoreCell()
        {
            var cellWasStored = _listener.StoreCell(this);
            if (cellWasStored) 
            {
                DestroyCell();
            }
            
            return cellWasStored;
        }

        /// <summary>
        /// Only the lock and the non-sellable flag are checked, so a cell that is being built can
        /// still be sold.
        /// </summary>
        public virtual bool CanSellCell()
        {
            if (_cellInfo.BaseCell.IsLocked)
            {
                return false;
            }
            
            CellBoardItemList itemList = Singleton<CellBoardItemList>.Instance;
            if (!itemList.ContainsKey(item.ItemId))
            {
                return false;
            }

            ICellBoardItemMessage itemInfo = itemList[item.ItemId];
            if (itemInfo.CellBoardItem.IsNonSellable)
            {
                return false;
            }

            return true;
        }
        
        public void SellCell()
        {
            if (_listener.SellCell(this))
            {
                DestroyCell();
            }
        }
        
        /// <summary>
        /// Destroys the cell whatever the listener does with the removal.
        /// </summary>
        public void RemoveCell()
        {
            _listener.RemoveCell(this);
            DestroyCell();
        }

        /// <summary>
        /// The event fires while the listener and data source are still set, so handlers can still
        /// use the cell. After this, methods that use them fail. Unity destroys the object at the
        /// end of the frame, which triggers OnDestroy.
        /// </summary>
        public void DestroyCell()
        {
            CellWillBeDestroyed(this);
            _listener = null;
            _datasource = null;
            Destroy(this.gameObject);
        }

        public bool IsAlreadyPurchasedCell()
        {
            return _datasource.IsAlreadyPurchasedCell(this);
        }

        /// <summary>
        /// The start time is set before the listener sees the cell, so the add carries the build
        /// end time.
        /// </summary>
        public bool AddCell()
        {
            SetupStartTime();
            return _listener.AddCell(this);
        }

        /// <summary>
        /// For example, a maturity of 60 sets startTime to TimeUtils.Now plus 60; items with no
        /// maturity keep their existing start time.
        /// </summary>
        public virtual void SetupStartTime()
        {
	        if (BuildMaturity > 0)
	        {
		        CellInfo.BaseCell.startTime = TimeUtils.Now + BuildMaturity;
	        }
        }

        /// <summary>
        /// Returns 0 for items missing from the item list, which also keeps such cells out of build
        /// state.
        /// </summary>
        public int BuildMaturity 
        {
            get 
            {
                if (!Singleton<CellBoardItemList>.Instance.ContainsKey(CellInfo.BaseCell.itemId))
                {
                    return 0;
                }
                
                ICellBoardItemMessage itemInfo = Singleton<CellBoardItemList>.Instance[CellInfo.BaseCell.itemId];
                return itemInfo.CellBoardItem.buildMaturity;
            }
        }

        public void FinalizeBuilding() 
        {
            CellBuildingFinalized(this);
        }

        public virtual int ItemId
        {
            get { return CellInfo.BaseCell.itemId; }
        }

        public virtual Transform ObjectTransform
        {
            get { return this.transform; }
        }

        public virtual bool CanRotateEditableItem()
        {
            return CanRotateCell();
        }

        /// <summary>
        /// Turns by one quarter turn through RotatableCell; the call does nothing if there is no
        /// such component.
        /// </summary>
        public virtual void RotateEditableItem()
        {
            RotatableCell rotatableCell = this.GetComponent<RotatableCell>();
            if (rotatableCell != null)
            {
                rotatableCell.RotateObject(90);
            }
        }

        public virtual bool CanStoreEditableItem()
        {
            return CanStoreCell();
        }

        public virtual bool StoreEditableItem()
        {
            return StoreCell();
        }

        public virtual bool CanSellEditableItem()
        {
            return CanSellCell();
        }

        public virtual void SellEditableItem()
        {
            SellCell();
        }

        /// <summary>
        /// The flag is set before the message goes out, so receivers of "CellRemoved" in this
        /// object or its children already see IsItemRemoved as true. DontRequireReceiver means no
        /// error is raised when nothing handles the message.
        /// </summary>
        public virtual void RemoveItem()
        {
            _itemRemoved = true;
            BroadcastMessage("CellRemoved", SendMessageOptions.DontRequireReceiver);
            RemoveCell();
        }

        public virtual bool IsItemRemoved()
        {
            return _itemRemoved;
        }
    
        public virtual bool IsPlacedInWorld()
        {
            return IsAlreadyPurchasedCell();
        }

        public virtual bool AddItem()
        {
            return AddCell();
        }

        public MeshMergeController MeshMergeController 
        { 
            get { return _meshMergeController; }
        }

	    #region updating cells

	    /// <summary>
	    /// A null data source counts as "cannot upgrade".
	    /// </summary>
	    bool CanUpgrade(ICellBoardItemUpgradeDataSource upgradeDataSource)
	    {
	        if (upgradeDataSource == null) 
	        {
				return false;
			}
			if (!upgradeDataSource.CanUpgrade(this))
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Changes the item id in place instead of rebuilding the cell. The order is: notify "will
		/// upgrade", change the id, reset the start time for the new item's maturity, refresh
		/// everything including the position, notify "upgraded", then broadcast the new item id.
		/// </summary>
		public bool Upgrade(ICellBoardItemUpgradeDataSource upgradeDataSource,
							ICellBoardItemUpgradeDelegate upgradeDelegate)
		{
			if (!CanUpgrade(upgradeDataSource))
			{
				return false;
			}

            if (upgradeDelegate != null)
                upgradeDelegate.CellItemWillUpgrade(this);

            // don't destroy and recreate the cell, since we are also doing it in the Refresh
            CellInfo.BaseCell.itemId = upgradeDataSource.UpgradedItemId(this);
            SetupStartTime();
            RefreshCellItem();

		    if (upgradeDelegate != null)
		        upgradeDelegate.CellItemUpgraded(this);

			EventManager.BroadcastEvent(new UpgradeItemEvent(CellInfo.BaseCell.itemId));

			return true;
		}
		#endregion
	}

}
