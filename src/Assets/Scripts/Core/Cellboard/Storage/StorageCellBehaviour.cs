/*
 * Attaches storage to a board cell: the cell's item info supplies the storage type and base
 * capacity, and a StorageModel built from them handles counts, discards and upgrades. Setup runs
 * in Awake and must read the item info before it builds the model, because the model is
 * constructed with the storage type. Registering the model subscribes it to game context and board
 * storage changes until OnDestroy disposes the returned handle. The base StorageModel keeps no
 * counts of its own: counts come from BoardStorageManager, and its upgrade, part and naming
 * members return fixed defaults that subclasses may override.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core.GameContext;
using Belsavel.Items;
using Belsavel.CellBoard.ChangeEvents;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.CellBoard.NPCs;
using Belsavel.Currency;

namespace Belsavel.CellBoard
{
  /// <summary>
  /// RequireComponent keeps a Cell on the same GameObject, which Awake fetches and every capacity
  /// check reads.
  /// </summary>
  [ShouldAttachWhileBuilding(false)]
  [RequireComponent(typeof(Cell))]
  public class StorageCellBehaviour : MonoBehaviour
  {
    /// <summary>
    /// A value of zero or less makes GetCapacity return kMaxStorageCapacity.
    /// </summary>
    private int _baseCapacity;
    private IDisposable _storageModelUnsubscriber;
    protected StorageModel _storageModel;
    private NPCWaypoint _pantryWaypoint;

    public Cell Cell       { get; private set; }
    public int  StorageType { get; private set; }
    public bool IsDiscardingEnabled { 
      get {
        return _storageModel.IsDiscardingEnabled;
      }
    }
    public ConstructablePartList PartsForUpgrade
    {
      get { return _storageModel.PartsForUpgrade; }
    }

    public int BuyAllCost {
      get {
        return _storageModel.BuyAllCost;
      }
    }

    public bool NeedsParts {
      get {
        return _storageModel.NeedsParts;
      }
    }

    public bool HasUpgrade {
      get {
        return _storageModel.HasUpgrade;
      }
    }

    public int UpgradeCapacity {
      get {
        return _storageModel.UpgradeCapacity;
      }
    }
    public int CurrentStorageCount {
      get {
        return _storageModel.CurrentStorageCount;
      }
    }

    public int CurrentTotalItemCount {
      get {
        return _storageModel.CurrentTotalItemCount;
      }
    }

    private void Awake()
    {
      Cell = gameObject.GetRequiredComponent<Cell>();
      Setup();
    }

    private void OnDestroy()
    {
      _storageModel.OnStorageUpdated -= OnStorageUpdated;
      _storageModelUnsubscriber.Dispose();
    }

    public void Setup()
    {
      // Runs before LoadStorageModel so StorageType is already set when the model is constructed;
      // otherwise the model would get type 0.
      HandleSetup();
      _storageModel = LoadStorageModel();
      // The returned handle keeps the model subscribed to static events and is disposed in
      // OnDestroy.
      _storageModelUnsubscriber = _storageModel.RegisterStorage();
      _storageModel.OnStorageUpdated += OnStorageUpdated;

      SetupWaypoint();
    }

    private void SetupWaypoint()
    {
      _pantryWaypoint = NPCWaypoint.MakeWaypoint(NPCWaypointType.Pantry, "PantryWaypoint", transform);
      // Places the pantry waypoint one unit along the cell's local negative Z axis.
      _pantryWaypoint.transform.localPosition = Vector3.forward * -1;
      _pantryWaypoint.transform.localRotation = Quaternion.Euler(Vector3.up);
    }

    private void OnStorageUpdated()
    {
      // Re-reads capacity and type from the cell's item whenever the model reports a change.
      HandleSetup();
    }

    protected virtual void HandleSetup()
    {
      // A cell without an item keeps its previous capacity and type, both zero on first setup.
      if (Cell.item == null)
      {
        return;
      }

      var itemInfo = Cell.item.ItemInfo;
      if (!itemInfo.CellBoardItem.IsStorage) {
        // Non-storage items disable the component and return before capacity and type are set;
        // Setup still goes on to create and register the model.
        enabled = false;
        return;
      }

      _baseCapacity = itemInfo.CellBoardItem.storage.capacity;
      StorageType = itemInfo.CellBoardItem.subCategory;
    }

    protected virtual StorageModel LoadStorageModel()
    {
      // Passes item id 0 when the cell has no item.
      return new StorageModel(StorageType, Cell.CellId, Cell.item != null ? Cell.item.ItemId : 0);
    }

    public int GetCapacity()
    {
      // Cells still being built or under construction hold nothing, whatever their item's
      // capacity.
      if (Cell.IsBeingBuilt() || Cell.IsUnderConstruction())
      {
        return 0;
      }

      // For example a base capacity of 0 gives 1000000, while 50 gives 50.
      return (_baseCapacity > 0) ? _baseCapacity : BoardStorageManager.kMaxStorageCapacity;
    }

    public bool DiscardItem(int itemId, int amount)
    {
      return _storageModel.DiscardItem(itemId, amount);
    }

    public bool BuyAllParts()
    {
      return _storageModel.BuyAllParts();
    }

    public int BuyAllPartsCurrencyMissing
    { 
      get {
        return _storageModel.BuyAllPartsCurrencyMissing;
      } 
    }

    public bool UpgradeStorage()
    {
      return _storageModel.UpgradeStorage();
    }

    #region StorageInformation
    public int GetNumberInStorage(int itemId)
    {
      return _storageModel.GetNumberInStorage(itemId);
    }

    public int GetItemIdFromIndex(int index)
    {
      return _storageModel.GetItemIdFromIndex(index);
    }

    public string GetItemThumbnail(int itemId)
    {
      return _storageModel.GetItemThumbnail(itemId);
    }

    public string GetItemName(int itemId)
    {
      return _storageModel.GetItemName(itemId);
    }

    public string GetMoreItemThumbnail(int itemId)
    {
      return _storageModel.GetMoreItemThumbnail(itemId);
    }

    public string GetMoreItemName(int itemId)
    {
      return _storageModel.GetMoreItemName(itemId);
    }

    public int GetMoreItemId(int itemId)
    {
      return _storageModel.GetMoreItemId(itemId);
    }
    #endregion
  }

  /// <summary>
  /// Base model whose virtual members are hooks for subclasses; stored quantities are always read
  /// from BoardStorageManager.
  /// </summary>
  public class StorageModel {
    public StorageModel(int storageTypeId, ulong cellId, int itemId)
    {
      SetupModel(storageTypeId, cellId, itemId);
    }

    /// <summary>
    /// The empty default handler lets HandleOnStorageUpdated invoke it without a null check.
    /// </summary>
    public event System.Action OnStorageUpdated = () => {};
    protected void HandleOnStorageUpdated()
    {
      OnStorageUpdated();
    }

    public class StorageSourceItem
    {
      public int itemId;
      public int sourceItemId;
    }

    /// <summary>
    /// Stays empty in this class; subclasses fill it, and both CurrentStorageCount and
    /// GetItemIdFromIndex read it.
    /// </summary>
    protected List<StorageSourceItem> _storageItems = new List<StorageSourceItem>();
    protected ulong _cellId;
    protected int _itemId;
    private int _storageTypeId;

    public virtual ConstructablePartList PartsForUpgrade { get { return new ConstructablePartList(); } }
    public virtual int BuyAllCost { get { return 0; } }
    public virtual bool NeedsParts { get { return false; }}
    public virtual bool HasUpgrade { get { return false; }}
    public virtual int UpgradeCapacity { get { return BoardStorageManager.kMaxStorageCapacity; }}
    public virtual bool IsDiscardingEnabled { get { return true; }}

    public int StorageTypeId {
      get {
        return _storageTypeId;
      }
    }

    public int CurrentStorageCount
    {
      get {
        int sum = 0;
        // Counts come from board-wide storage, so an item listed twice adds its global count
        // twice.
        foreach(var storageSource in _storageItems)
        {
          sum += GetNumberInStorage(storageSource.itemId);
        }

        return sum;
      }
    }

    public int StorageCapacity {
      get {
        return BoardStorageManager.Instance.GetCapacityForType(_storageTypeId);
      }
    }

    /// <summary>
    /// This is the number of listed entries, not the sum of their quantities.
    /// </summary>
    public int CurrentTotalItemCount {
      get {
        return _storageItems.Count;
      }
    }

    public int GetNumberInStorage(int itemId)
    {
      return BoardStorageManager.Instance.GetNumberInStorage(itemId);
    }

    public virtual string GetItemThumbnail(int itemId)
    {
      return string.Empty;
    }

    public virtual string GetItemName(int itemId)
    {
      return string.Empty;
    }

    public virtual string GetMoreItemThumbnail(int itemId)
    {
      return string.Empty;
    }

    public virtual string GetMoreItemName(int itemId)
    {
      return string.Empty;
    }

    public virtual int GetMoreItemId(int itemId)
    {
      return 0;
    }

    public int GetItemIdFromIndex(int index)
    {
      // Throws ArgumentOutOfRangeException for an index outside the list.
      return _storageItems[index].itemId;
    }
    protected virtual void OnItemListChanged() {}
    protected virtual void OnStorageChanged() {}


    private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
    {
      // Only updates that include the "Items" key rebuild the item list.
      if (updatedKeys.ContainsKey("Items"))
      {
        OnItemListChanged();
      }
    } 

    protected virtual void SetupModel(int storageTypeId, ulong cellId, int itemId)
    {
      _cellId = cellId;
      _itemId = itemId;
      _storageTypeId = storageTypeId;
    }

    /// <summary>
    /// Both hooks run once right away so a new model starts current, then the unsubscriber
    /// subscribes it to later updates.
    /// </summary>
    public IDisposable RegisterStorage()
    {
      OnItemListChanged();
      OnStorageChanged();

      return new StorageUnsubscriber(this);
    }

    private class StorageUnsubscriber : IDisposable
    {
      private StorageModel _model;

      public StorageUnsubscriber(StorageModel model)
      {
        _model = model;
        // Subscribing in the constructor ties the subscriptions to this object's lifetime; Dispose
        // removes the same handlers, and because OnStorageChanged is virtual, the delegate calls a
        // subclass override.
        GameContextController.OnGameContextUpdated += _model.HandleOnGameContextUpdated;
        BoardStorageManager.OnStorageChanged += _model.OnStorageChanged;
      }

      public void Dispose()
      {
        GameContextController.OnGameContextUpdated -= _model.HandleOnGameContextUpdated;
        BoardStorageManager.OnStorageChanged -= _model.OnStorageChanged;
      }
    }

    private bool CanDiscardItem(int itemId, int amount)
    {
      return BoardStorageManager.Instance.HasItem(itemId, amount);
    }

    public bool DiscardItem(int itemId, int amount)
    {
      // The check uses the board-wide count, so a discard is refused when fewer than amount are
      // stored.
      if(!CanDiscardItem(itemId, amount))
      {
        return false;
      }

      // The server change event is queued before the local removal; UnstoreItem repeats the same
      // HasItem check that just passed, so it succeeds.
      SendDiscardChangeEvent(itemId, amount);
      BoardStorageManager.Instance.UnstoreItem(itemId, amount);

      return true;
    }

    protected virtual void SendDiscardChangeEvent(int itemId, int amount)
    {
      var discardChange = new DiscardStoredItemChangeEventMessage(itemId, amount);
      ChangeEventController.Instance.AddChangeEvent(discardChange);
    }

    public virtual bool BuyAllParts() { return true; }

    public virtual int BuyAllPartsCurrencyMissing
    { 
      get {
        return 0;
      } 
    }

    public virtual bool UpgradeStorage() { return true; }
  }
}
