/*
 * Keeps the player's stored item counts and the board's storage cells in one scene-wide component.
 * Board cell events feed storage cells into a pluggable data source, which also holds the item
 * dictionary that every count, capacity and space query here reads. Items map to an integer
 * storage type through the item list and BoardStorageTypeMap, and capacity, used space and free
 * space are all worked out per type. Storing and unstoring change that dictionary, raise the
 * static OnStorageChanged event and broadcast an UpdateHaveItemEvent. Cash, experience and favor
 * loot go to currency or user info instead of storage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.CellBoard.ChangeEvents;
using Belsavel.Items;
using Belsavel.Currency;
using Belsavel.Events;

// Tracks storage across the board
namespace Belsavel.CellBoard
{
  public class BoardStorageManager : BoardFeature
  {
    /// <summary>
    /// Used as the capacity of a storage cell whose own capacity is zero or less, and as the
    /// default upgrade capacity of a StorageModel.
    /// </summary>
    public const int kMaxStorageCapacity = 1000000;

    /// <summary>
    /// Starts with an empty handler so StoreBoardItem and UnstoreItem can invoke it without a null
    /// check; StorageModel instances subscribe to it through their unsubscriber.
    /// </summary>
    public static event System.Action OnStorageChanged = () => {};

    /// <summary>
    /// Set in the inspector; the attribute limits picks to BoardStorageDataSource or a subclass,
    /// and HandleAwake falls back to the base class when nothing is set.
    /// </summary>
    [TypeReferences.ClassExtends(typeof(BoardStorageDataSource), IncludeBase = true)]
    public TypeReferences.ClassTypeReference boardStorageDataSourceType = null;

    private const string kSingletonName = "BoardStorageManager";

    private BoardStorageDataSource _storageDataSource;

    // Singleton pattern
    private static BoardStorageManager _instance;
    public SharedBoard Model { get { return SharedBoard.Instance; } }

    public static BoardStorageManager Instance
    {
      get
      {
        // Lazily resolved: an existing component in the scene is reused first, and only if none
        // exists is one created under a "Singletons" GameObject, which is itself created when
        // missing.
        if (_instance == null)
        {
          _instance = UnityEngine.Object.FindObjectOfType<BoardStorageManager>();
          if(_instance == null)
          {
            GameObject parentObject = GameObject.Find("Singletons");
            if(parentObject == null) parentObject = new GameObject("Singletons");

            GameObject singletonContainer = parentObject.transform.AddChild(kSingletonName);
            _instance = singletonContainer.AddComponent<BoardStorageManager>();
          }
        }

        return _instance;
      }
    }

    protected override void HandleAwake()
    {
      if(boardStorageDataSourceType != null && boardStorageDataSourceType.Type != null)
      {
        // Activator.CreateInstance needs a public parameterless constructor on the chosen type.
        _storageDataSource = (BoardStorageDataSource)Activator.CreateInstance(boardStorageDataSourceType.Type);
      }
      else
      {
        _storageDataSource = new BoardStorageDataSource();
      }

      // These are static events, so each subscription must be undone in HandleOnDestroy or the
      // events would keep calling a destroyed component.
      BoardManager.OnCellAddedToBoard += CellPlacedOnBoard;
      BoardManager.OnCellRemovedFromBoard += CellRemovedFromBoard;
      BoardManager.OnInitialCellsAddedToBoard += HandleOnInitialCellsAddedToBoard;
    }

    #region Handle Destroy
    protected override void HandleOnDestroy()
    {
      BoardManager.OnCellAddedToBoard -= CellPlacedOnBoard;
      BoardManager.OnCellRemovedFromBoard -= CellRemovedFromBoard;
      BoardManager.OnInitialCellsAddedToBoard -= HandleOnInitialCellsAddedToBoard;
    }
    #endregion

    protected override void ReloadData() {}

    protected void HandleOnInitialCellsAddedToBoard(List<Cell> cells)
    {
      // Clearing first means a repeated initial load rebuilds the set of storage cells instead of
      // adding the same cells again.
      _storageDataSource.Clear();

      foreach( var cell in cells )
      {
        CellPlacedOnBoard(cell);
      }
    }

    public void CellPlacedOnBoard(Cell cell)
    {
      // Cells without a StorageCellBehaviour are ignored, so non-storage cells never reach the
      // data source.
      var storageCell = cell.GetComponent<StorageCellBehaviour>();
      if(storageCell != null)
      {
        _storageDataSource.AddStorageCell(storageCell);
      }
    }

    public void CellRemovedFromBoard(Cell cell)
    {
      var storageCell = cell.GetComponent<StorageCellBehaviour>();
      if(storageCell != null)
      {
        _storageDataSource.RemoveStorageCell(storageCell);
      }
    }
    
    public StorageCellBehaviour GetDefaultStorageCell()
    {
      return _storageDataSource.GetFirstStorageCellOnBoard();
    }

    public StorageCellBehaviour GetStorageCellForType(int storageType)
    {
      return _storageDataSource.GetAnyCellWithStorageType(storageType);
    }

    public int GetStorageTypeForItem(int itemId)
    {
      var item = CellBoardItemList.Instance.LoadById(itemId);
      // Unknown ids map to storage type 0, the same value BoardStorageTypeMap returns when no
      // mapping matches.
      if(item == null) return 0;

      return BoardStorageTypeMap.Instance.StorageTypeForItem(item);
    }

    public int GetCurrentSpaceUsedForItem(int itemId)
    {
      int storageType = GetStorageTypeForItem(itemId);
      return GetCurrentSpaceUsedForType(storageType);
    }

    /// <summary>
    /// Unlike GetCurrentSpaceUsedForItem, this returns the stored count of this one item rather
    /// than the total for its storage type.
    /// </summary>
    public int GetCurrentSpaceUsedByItem(int itemId)
    {
      if (!UserItems.ContainsKey(itemId))
      {
        return 0;
      }
      return UserItems[itemId].count;
    }

    public int GetCurrentSpaceUsedForType(int storageType)
    {
      // Unlimited types report zero used space, so GetAvailableSpaceForType returns their full
      // capacity.
      if (_storageDataSource.HasUnlimitedCapacityForStorageType(storageType))
      {
        return 0;
      }

      return GetCurrentTotalItemCountForType(storageType);
    }

    public int GetCurrentTotalItemCountForType(int storageType)
    {
      int total = 0;

      // Each stored entry is mapped to its type through the item list, so the cost grows with the
      // number of distinct stored items.
      foreach (var item in UserItems.Values)
      {
        if (GetStorageTypeForItem(item.itemId) == storageType)
        {
          total += item.count;
        }
      }

      return total;
    }

    public int GetAvailableSpaceForItem(int itemId)
    {
      int storageType = GetStorageTypeForItem(itemId);
      return GetAvailableSpaceForType(storageType);
    }

    public int GetCapacityForItem(int itemId)
    {
      int storageType = GetStorageTypeForItem(itemId);
      return GetCapacityForType(storageType);
    }

    public int GetCapacityForType(int storageType)
    {
      return _storageDataSource.GetCapacityForStorageType(storageType);
    }

    private int GetAvailableSpaceForType(int storageType)
    {
      int capacity = _storageDataSource.GetCapacityForStorageType(storageType);

      // Clamped at zero, so overfilled storage reports no space rather than a negative number; for
      // example capacity 100 with 120 used gives Max(-20, 0) = 0.
      return Mathf.Max(capacity - GetCurrentSpaceUsedForType(storageType), 0);
    }

    #region Storage
    public bool HasItem(int itemId) { return HasItem(itemId, 1); }
    public bool HasItem(int itemId, int quantity)
    {
      if (!UserItems.ContainsKey(itemId)) { return false; }

      return (UserItems[itemId].count >= quantity);
    }
    public bool HasItem(ItemQuantityMessage itemQuantity) { return HasItem(itemQuantity.itemId, itemQuantity.quantity); }

    /// <summary>
    /// When checkStorageCapacity is false, both the space check and the rule check are skipped, but
    /// an id missing from the item list is still rejected.
    /// </summary>
    public bool StoreBoardItem(int itemId, int quantity, bool checkStorageCapacity = true)
    {
      if (checkStorageCapacity)
      {
        // Check storage amount
        if (GetAvailableSpaceForItem(itemId) < quantity)
        {
          return false;
        }

        // Check according to storage rules
        if (!CanStoreBoardItem(itemId, quantity))
        {
          return false;
        }
      }

      // This runs after the capacity check, so when checking is on, the loot items below are still
      // measured against the space of their storage type.
      if (!CellBoardItemList.Instance.ContainsKey(itemId)) { return false; }
      var cellBoardItem = CellBoardItemList.Instance[itemId].CellBoardItem;
      if (cellBoardItem != null)
      {
        // Cash, experience and favor loot are converted on the spot and return true without
        // touching UserItems, OnStorageChanged or the UpdateHaveItemEvent broadcast.
        if (cellBoardItem.IsLootCash)
        {
          CurrencyManager.Instance.AddCurrency(quantity, CurrencyManager.CurrencyType.CASH);
          return true;
        }

        if (cellBoardItem.IsLootExp)
        {
          UserInfo.Instance.Experience += quantity;
          return true;
        }

        if (cellBoardItem.IsLootFavor)
        {
          CurrencyManager.Instance.AddCurrency(quantity, CurrencyManager.CurrencyType.FAVORPOINTS);
          return true;
        }
      }

      UserItemMessage itemMessage = null;
      UserItems.TryGetValue(itemId, out itemMessage);
      // The first store of an item creates its entry; later stores add to the count of that same
      // message object.
      if (itemMessage == null)
      {
        itemMessage = new UserItemMessage(itemId, quantity);
        UserItems[itemId] = itemMessage;
      }
      else
      {
        itemMessage.count += quantity;
      }

      // Listeners are notified only after the dictionary has changed, so handlers that read counts
      // see the new values.
      OnStorageChanged();

      EventManager.BroadcastEvent(new UpdateHaveItemEvent(itemId));

      return true;
    }

    public bool StoreBoardItem(int itemId)
    {
      return StoreBoardItem(itemId, 1, true);
    }

    public bool StoreBoardItem(ItemQuantityMessage itemQuantity)
    {
      return StoreBoardItem(itemQuantity.itemId, itemQuantity.quantity, true);
    }

    public bool CanStoreBoardItem(int itemId, int quantity)
    {
      return true;
    }

    public bool CanStoreBoardItem(ItemQuantityMessage itemQuantity)
    {
      return CanStoreBoardItem(itemQuantity.itemId, itemQuantity.quantity);
    }

    public bool UnstoreItem(int itemId, int quantity)
    {
      // HasItem needs count >= quantity, so a removal never takes the count below zero; for
      // example 5 stored minus 5 leaves 0 and the entry is removed.
      if (!HasItem(itemId, quantity))
      {
        return false;
      }

      UserItemMessage itemMessage = UserItems[itemId];
      itemMessage.count -= quantity;
      if (itemMessage.count <= 0)
      {
        // Removing empty entries keeps UserItems.ContainsKey meaning that the item is actually
        // held.
        UserItems.Remove(itemId);
      }

      OnStorageChanged();

      EventManager.BroadcastEvent(new UpdateHaveItemEvent(itemId));

      return true;
    }

    public bool UnstoreItem(int itemId)
    {
      return UnstoreItem(itemId, 1);
    }

    public bool UnstoreItem(ItemQuantityMessage itemQuantity)
    {
      return UnstoreItem(itemQuantity.itemId, itemQuantity.quantity);
    }

    public int GetNumberInStorage(int itemId)
    {
      // HasItem(itemId) requires at least one, so an entry with a zero count also reports 0.
      if (!HasItem(itemId))
      {
        return 0;
      }

      UserItemMessage itemMessage = UserItems[itemId];
      return itemMessage.count;
    }

    /// <summary>
    /// Every count, space and membership query in this class reads this dictionary held by the data
    /// source.
    /// </summary>
    public Dictionary<int, UserItemMessage> UserItems {
      get { return _storageDataSource.StoredUserItems; }
    }

    public List<int> GetItemsFromStorageType(int storageType)
    {
      var items = new List<int>();
      foreach (var pair in UserItems)
      {
        // Entries with a non-positive count are skipped, so the list holds only items actually
        // held in that storage type.
        if (pair.Value.count > 0 && GetStorageTypeForItem(pair.Value.itemId) == storageType)
        {
          items.Add(pair.Value.itemId);
        }
      }

      return items;
    }

    #endregion Storage
  }
}
