/*
 * Builds the board's wall tiles and their decorations from the shared board model and keeps them
 * indexed for lookup and replacement. ReloadData destroys any previous walls, sizes two arrays
 * from the board's bounding rect (one for walls at rotation 0, one for all others), then asks an
 * ItemInstantiator for each wall message. Each load callback stores its WallBlock, optionally
 * loads a decoration, and reports progress through WallTileFinishedLoading. The coordinate lookups
 * map a position and rotation to a slot in those arrays. WallTileSwitched uses the same slots to
 * swap a tile during wall edit mode. Event subscriptions made in HandleAwake are undone in
 * HandleOnDestroy.
 */
using UnityEngine;
using System;

using Belsavel.CellBoard;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
    public class BoardWallFeature : BoardFeature, IWallDataSource, IWallDecoDataSource, IWallListener,
        Belsavel.Core.Initialization.IProgressNotifier, Belsavel.Events.IEventListener
    {
        const string kFeatureName = "BoardWallFeature";
        /// <summary>
        /// First index into _walls: walls whose rotation rounds to 0 degrees go in X_INDEX, every
        /// other rotation goes in Z_INDEX (see GetIndexForRotation).
        /// </summary>
        const int X_INDEX = 0;
        const int Z_INDEX = 1;
        public WallDecoGrid wallDecoGrid;
        public GameObject wallDecoPrefab;
        GameObject _view;
        /// <summary>
        /// Two arrays sized in ReloadData to the bounding rect's width and height; the second index
        /// is the wall's position along its axis, and entries stay null until their item's load
        /// callback fills them.
        /// </summary>
        WallBlock[][] _walls = new WallBlock[2][];
        /// <summary>
        /// Progress counters, reset by ReloadData and advanced once per finished tile by
        /// WallTileFinishedLoading.
        /// </summary>
        int _numWallTilesToLoad;
        int _numLoadedWallTiles;

        float WallTileLoadProgress {
            get {
                // With nothing to load, progress reports complete rather than dividing by zero;
                // otherwise, for example, 3 of 12 tiles gives 0.25.
                if (_numWallTilesToLoad == 0) return 1f;
                return _numLoadedWallTiles / (float)_numWallTilesToLoad;
            }
        }
        public SharedBoard Model {
            get { return Singleton<SharedBoard>.Instance; }
        }
        /// <summary>
        /// Each event starts with an empty delegate so it can be raised without a null check.
        /// </summary>
        public event System.Action<Belsavel.Core.Initialization.IProgressNotifier, float> ProgressUpdatedEvent = delegate(Belsavel.Core.Initialization.IProgressNotifier a, float b) { };
        public event System.Action<Belsavel.Core.Initialization.IProgressNotifier> ProgressCompleteEvent = delegate(Belsavel.Core.Initialization.IProgressNotifier a) { };
        public static event System.Action<IEditableGridItem> OnWallDecoAddedToBoard = delegate(IEditableGridItem a) { };
        public static event System.Action<IEditableGridItem> OnWallDecoRemovedFromBoard = delegate(IEditableGridItem a) { };

        protected override void HandleAwake()
        {
            // A grid must exist before ReloadData calls SetupGrid, so one is taken or added here
            // if none was assigned.
            if(wallDecoGrid == null)
            {
                wallDecoGrid = this.GetOrAddComponent<WallDecoGrid>();
            }
            AttachToEvents();
        }

        void SetupGrid()
        {
            SharedBoard model = Singleton<SharedBoard>.Instance;
            wallDecoGrid.SetupWithBoundingRect(model.BoundingRect);
        }

        protected override void HandleOnDestroy()
        {
            // Undoes AttachToEvents; the static expansion event would otherwise keep calling this
            // component after it is destroyed.
            DetachFromEvents();
        }

        void HandleOnExpansionAdded(int expansionId)
        {
            // A new expansion changes the bounding rect, so walls and grid are rebuilt at the new
            // size.
            ReloadData();
        }

        public void AttachToEvents()
        {
            BoardExpansionFeatureModel.OnExpansionAdded += HandleOnExpansionAdded;
            Belsavel.Events.EventManager.AttachListenerToEvent(Belsavel.Events.InstantiateWallDecoItemEvent.GetSharedEvent(), this);
            Belsavel.Events.EventManager.AttachListenerToEvent(Belsavel.Events.EnterWallEditModeEvent.GetSharedEvent(), this);
        }
        
        public void OnEventReceived(Belsavel.Events.IEvent evt)
        {
            // Events are told apart by comparing identifiers with the shared instances, and each
            // branch then casts to the matching event type.
            if (evt.GetEventIdentifier() == Belsavel.Events.InstantiateWallDecoItemEvent.GetSharedEvent().GetEventIdentifier()) {
                Belsavel.Events.InstantiateWallDecoItemEvent e = evt as Belsavel.Events.InstantiateWallDecoItemEvent;
                InstantiateWallDecoItem(this.transform, e.ItemId, e.CreationCallback);
            }
            else if (evt.GetEventIdentifier() == Belsavel.Events.EnterWallEditModeEvent.GetSharedEvent().GetEventIdentifier()) {
                EnterWallEditMode((evt as Belsavel.Events.EnterWallEditModeEvent).ItemId);
            }
        }
        
        public void DetachFromEvents()
        {
            BoardExpansionFeatureModel.OnExpansionAdded -= HandleOnExpansionAdded;
            Belsavel.Events.EventManager.DetachListenerForEvent(Belsavel.Events.InstantiateWallDecoItemEvent.GetSharedEvent(), this);
            Belsavel.Events.EventManager.DetachListenerForEvent(Belsavel.Events.EnterWallEditModeEvent.GetSharedEvent(), this);
        }
        
        void InstantiateWallDecoItem(Transform parent, int itemId, Action<WallDecoBlock> creationCallback)
        {
            // The item loads asynchronously inside a wrapper built from wallDecoPrefab; the
            // WallDecoBlock is only built, and creationCallback only called, once the item's
            // object is ready. The message it is given carries only the item id.
            GameObject wrapperObject = GameObject.Instantiate(wallDecoPrefab) as GameObject;
            wrapperObject.transform.parent = parent;
            var itemInstantiator = wrapperObject.AddComponent<Items.ItemInstantiator>();
            itemInstantiator.InstantiateItem(itemId, delegate(GameObject decorObject) {
                WallDecoBlock item = wrapperObject.GetOrAddComponent<WallDecoBlock>();
                WallDecorationMessage dummyData = new WallDecorationMessage();
                dummyData.itemId = itemId;
                item.InitWithData(itemId, dummyData, this);
                creationCallback(item);
            });
        }
        
        public void EnterWallEditMode(int itemId)
        {
            // The chosen item id is kept in WallEditMode's static tileId, which WallTileSwitched
            // later reads as the tile to place.
            Belsavel.GameModes.WallEditMode.tileId = itemId;
            // The listeners passed to the game mode are the components on this same object that
            // implement the WallEditMode listener interface.
            Belsavel.GameModes.IGameModeListener[] listeners = this.GetComponents<Belsavel.GameModes.IGameModeListener<Belsavel.GameModes.WallEditMode>>();
            Singleton<Belsavel.GameModes.GameModeManager>.Instance.EnableGameMode<Belsavel.GameModes.WallEditMode>(listeners);
        }

        protected override void ReloadData()
        {
            // On a reload, the previous walls object is destroyed and this component's coroutines
            // are stopped before the rebuild.
            if(_view != null) {
                GameObject.Destroy(_view);
                StopAllCoroutines();
            }
            SetupGrid();

            _view = this.transform.AddChild("Walls");
            _view.transform.parent = this.transform;
            _view.transform.localPosition = Vector3.zero;
            var itemInstantiator = _view.AddComponent<Items.ItemInstantiator>();

            SharedBoard worldConfig = Singleton<SharedBoard>.Instance;
            int xWallSize;
            int zWallSize;

            IntRect bounds = worldConfig.BoundingRect;
            // Array sizes come from the rounded bounds; for example, a 20 by 14 rect gives 20
            // rotation-0 slots and 14 others and expects 34 tiles.
            xWallSize = Mathf.RoundToInt(bounds.width);
            zWallSize = Mathf.RoundToInt(worldConfig.BoundingRect.height);

            _walls[X_INDEX] = new WallBlock[xWallSize];
            _walls[Z_INDEX] = new WallBlock[zWallSize];
            _numWallTilesToLoad = xWallSize + zWallSize;
            _numLoadedWallTiles = 0;
            

            foreach(Belsavel.CellBoard.WallMessage wallMessage in worldConfig.Walls.walls)
            {
                // Walls outside the current bounds are skipped; they are not counted toward the
                // expected total either.
                if (wallMessage.RoundedClientX >= xWallSize || wallMessage.RoundedClientZ >= zWallSize) {
                    continue;
                }
                
                Vector3 position = wallMessage.Position;
                Quaternion rotation = Quaternion.Euler(0, wallMessage.rotation, 0);
                int wallItemId = wallMessage.itemId;
                WallDecorationMessage decoration = wallMessage.decoration;
                // A per-iteration copy so each load callback captures its own message.
                WallMessage wallMessageForClosure = wallMessage;
                itemInstantiator.InstantiateItem(wallMessage.itemId, delegate(GameObject wallObject) {
                    WallBlock block = wallObject.GetComponent<WallBlock>();
                    // An object without a WallBlock is discarded but still counted as finished, so
                    // the progress count keeps moving.
                    if (block == null) {
                        GameObject.Destroy(wallObject);
                        WallTileFinishedLoading();
                        return;
                    }

                    // rotations of 0 and 90 for the par, array indexed by int (0 or 1)
                    int rotationIndex = GetIndexForRotation(rotation.eulerAngles.y);

                    // The slot along the axis is ClientX when positive, otherwise ClientZ: ClientX
                    // 5 with ClientZ 0 gives slot 5, and ClientX 0 with ClientZ 7 gives slot 7.
                    int arrayIndexValue = Mathf.RoundToInt(wallMessageForClosure.ClientX > 0 ? wallMessageForClosure.ClientX : wallMessageForClosure.ClientZ);

                    block.InitWithData(wallMessageForClosure, position, rotation, wallItemId, this, this, this);
                    _walls[rotationIndex][arrayIndexValue] = block;

                    // A decorated tile only counts as finished once its decoration has loaded and
                    // been placed on the grid.
                    if (decoration != null) {
                        InstantiateWallDecoItem(_view.transform, decoration.itemId, delegate(WallDecoBlock obj) {
                            block.AddDecoration(obj);
                            wallDecoGrid.ObjectPlacedOnGrid(obj);
                            WallTileFinishedLoading();
                        });
                    }
                    else {
                        WallTileFinishedLoading();
                    }
                    
                });
            }
        }

        void WallTileFinishedLoading()
        {
            _numLoadedWallTiles++;
            ProgressUpdatedEvent(this, WallTileLoadProgress);
            // Completion fires only when the count equals the expected total exactly.
            if (_numLoadedWallTiles == _numWallTilesToLoad)
                ProgressCompleteEvent(this);
        }

        int GetIndexForRotation(float rotation)
        {
            int rotationIndex;
            // The angle is rounded first, so 0.3 degrees maps to X_INDEX while 90 or 270 maps to
            // Z_INDEX.
            if (Mathf.RoundToInt(rotation) == 0) rotationIndex = X_INDEX;
            else rotationIndex = Z_INDEX;
            return rotationIndex;
        }

        public WallBlock GetWallWithCoordinates(Vector3 pos, Quaternion rotation)
        {
            return GetWallWithCoordinates(pos.x, pos.z, rotation);
        }
        
        public WallBlock GetWallWithCoordinates(IntVector2 gridPosition, Quaternion rotation)
        {
            return GetWallWithCoordinates(gridPosition.x, gridPosition.y, rotation);
        }

        public WallBlock GetWallWithCoordinates(float x, float z, Quaternion rotation)
        {
            // Returns null when the coordinates do not resolve to a slot; an unfilled slot also
            // yields null.
            IntVector2? wallIndexes = GetWallIndexesWithCoordinates(x, z, rotation);
            if(wallIndexes == null)
            {
                return null;
            }

            WallBlock wallBlock = _walls[wallIndexes.Value.x][wallIndexes.Value.y];
            return wallBlock;
        }

        IntVector2? GetWallIndexesWithCoordinates(float x, float z, Quaternion rotation)
        {
            int rotationIndex;
            // The larger coordinate chooses the array, and only a tie (such as the corner 0,0)
            // falls back to the rotation.
            if(x > z) rotationIndex = X_INDEX;
            else if(z > x) rotationIndex = Z_INDEX;
            else
            {
                rotationIndex = GetIndexForRotation(rotation.eulerAngles.y);
            }

            // Only positions on an axis resolve, meaning at least one coordinate must be zero or
            // less; (4, 3) returns null.
            if(x > 0 && z > 0)
            {
                return null;
            }


            // Both coordinates are clamped into their arrays before rounding, so (6.2, 0) becomes
            // slot 6 in X_INDEX, and values past the end land on the last slot.
            x = Mathf.Clamp(x, 0, _walls[X_INDEX].Length - 1);
            z = Mathf.Clamp(z, 0, _walls[Z_INDEX].Length - 1);

            int arrayIndexValue = Mathf.RoundToInt(x > 0 ? x : z);

            return IntVector2.Of(rotationIndex, arrayIndexValue);
        }

        public WallBlock GetProjectedWallWithCoordinates(Vector3 pos, Quaternion rotation)
        {
            return GetProjectedWallWithCoordinates(pos.x, pos.z, rotation);
        }
        
        /// <summary>
        /// Unlike the exact lookup, this never rejects a position: it projects onto the larger
        /// coordinate's axis. For example, (3, 9) picks Z_INDEX slot 9, clamped to that array's
        /// last slot.
        /// </summary>
        public WallBlock GetProjectedWallWithCoordinates(float x, float z, Quaternion rotation)
        {
            int rotationIndex;
            if(x > z) rotationIndex = X_INDEX;
            else if(z > x) rotationIndex = Z_INDEX;
            else rotationIndex = GetIndexForRotation(rotation.eulerAngles.y);

            int arrayIndexValue = Mathf.RoundToInt(x < z ? z : x);

            arrayIndexValue = Mathf.Clamp(arrayIndexValue, 0, _walls[rotationIndex].Length - 1);

            WallBlock wallBlock = _walls[rotationIndex][arrayIndexValue];

            return wallBlock;
        }

        public bool IsWallDecoPlacementValid(IGridObject gridObject)
        {
            return wallDecoGrid.IsObjectPlacementValid(gridObject);
        }


        /// <summary>
        /// Swaps a wall tile: the new tile is taken from storage if held; otherwise the method
        /// returns with nothing changed unless the user can afford it. A change event and a place
        /// event are recorded, the charge and gain event follow when paid, then newBlock takes
        /// oldBlock's slot, inherits its decoration, and oldBlock goes to storage.
        /// </summary>
        public void WallTileSwitched(WallBlock oldBlock, WallBlock newBlock)
        {
            int newTileId = GameModes.WallEditMode.tileId;
            bool payingForItem = false;
            
            Items.ICellBoardItemMessage newTileItem = Singleton<Items.CellBoardItemList>.Instance.LoadById(newTileId);
            
            if (BoardStorageManager.Instance.HasItem(newTileId)) {
                BoardStorageManager.Instance.UnstoreItem(newTileId);
            }
            else {
                if (!Singleton<Currency.CurrencyManager>.Instance.CheckIfUserCanAfford(newTileItem))
                    return;
                payingForItem = true;
            }

            Belsavel.Game.ChangeEvents.PlaceWallTileChangeEventMessage message = new Belsavel.Game.ChangeEvents.PlaceWallTileChangeEventMessage(newTileId, newBlock.transform.localPosition, newBlock.Orientation);
            Singleton<Belsavel.Core.ChangeEvents.ChangeEventController>.Instance.AddChangeEvent(message);
            Belsavel.Events.EventManager.BroadcastEvent(new Belsavel.Events.PlaceItemEvent(newTileId));

            if (payingForItem) {
                Singleton<Currency.CurrencyManager>.Instance.SpendCurrency(newTileItem);
                Belsavel.Events.EventManager.BroadcastEvent(new Belsavel.Events.GainItemEvent(newTileId, 1));
            }
            
            // The slot is found from oldBlock's world position and rotation, the same mapping used
            // for lookups.
            IntVector2? oldIndex = GetWallIndexesWithCoordinates(oldBlock.transform.position.x, oldBlock.transform.position.z, oldBlock.transform.rotation);
            _walls[oldIndex.Value.x][oldIndex.Value.y] = newBlock;
            if (oldBlock.decorBlock != null)
                newBlock.AddDecoration(oldBlock.decorBlock);
            StoreWallBlock(oldBlock);
            
        }
        
        void StoreWallBlock(WallBlock block)
        {
            // The replaced tile's id returns to storage before its block is destroyed.
            BoardStorageManager.Instance.StoreBoardItem(block.TileId);
            block.DestroyBlock();
        }

        public void WallDecoAdded(IEditableGridItem deco)
        {
            // Keeps grid occupancy in step with placed decorations before notifying static
            // listeners; WallDecoRemoved mirrors this.
            wallDecoGrid.ObjectPlacedOnGrid(deco);
            OnWallDecoAddedToBoard(deco);
        }

        public void WallDecoRemoved(IEditableGridItem deco)
        {
            wallDecoGrid.ObjectRemovedFromGrid(deco);
            OnWallDecoRemovedFromBoard(deco);
        }


        /// <summary>
        /// Returns false for an unknown id, for the tile already in place, or for a tile neither in
        /// storage nor affordable; every other case returns true.
        /// </summary>
        public bool CanSwitchWallTile(int tileId, int originalTileId)
        {
            Items.ICellBoardItemMessage message = Singleton<Items.CellBoardItemList>.Instance.LoadById(tileId);
            if (message == null) {
                return false;
            }
            
            if (tileId == originalTileId) {
                
                return false;
            }
            if (!BoardStorageManager.Instance.HasItem(tileId)) {

                if (!Singleton<Currency.CurrencyManager>.Instance.CheckIfUserCanAfford(message)) {

                    return false;
                }
            }

            
            return true;
            
        }

        public Items.ItemInstantiator GetItemInstantiator()
        {
            // An instantiator on this object, added on first request and reused afterwards.
            return this.GetOrAddComponent<Items.ItemInstantiator>();
        }
    }
}
