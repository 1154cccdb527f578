/*
 * Wraps the board data in `Data` with typed cell access, filtered cell queries, cached bounding
 * rectangles, purchase and expansion bookkeeping, and cell move and store operations that record
 * change events. Filters are static delegate factories that `GetCellsFilteredByCondition` applies
 * to every cell in turn. The two rectangle caches fill lazily on first read. They are dropped
 * whenever a game context update carries the "Board" key, right after the cell dictionary is
 * rebuilt. The handler is subscribed in Awake and removed in OnDestroy, so that refresh lasts
 * exactly as long as the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Core.ChangeEvents;
using Belsavel.Items;

namespace Belsavel.CellBoard
{
	/// <summary>
	/// Every entry of `Cells` is cast to TCellMessage, so the board data must hold only that
	/// message type.
	/// </summary>
	public abstract class Board<TCellMessage, TSingleton> : GameContextModel<BoardMessage, TSingleton>
		where TCellMessage : ICellMessage
		where TSingleton : MonoBehaviour
	{
		/// <summary>
		/// Union of all valid rects; null means not yet computed.
		/// </summary>
		IntRect? _cachedBoundingRect;
		/// <summary>
		/// An empty list means not yet filled, because once filled it always holds at least the
		/// base rect.
		/// </summary>
		List<IntRect> _cachedValidBoundingRects = new List<IntRect>();

		protected Board()
		{
		}

		void Awake()
		{
			GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
		}

		protected override void OnDestroy()
		{
			GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
		}

		/// <summary>
		/// The cell dictionary is rebuilt first so lookups see the new cells, then both caches are
		/// cleared so the next read of the rects recomputes from the new data; updates without the
		/// "Board" key are ignored.
		/// </summary>
		protected void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
		{
			if (updatedKeys.ContainsKey("Board")) {
				Data.ReconstructCellDictionary();
				ClearBoundingRectCache();
			}
		}

		#region FilterConditions

		/// <summary>
		/// Matches the exact item or any item whose base item is the given id, e.g. baseItemId 5
		/// matches a cell holding item 7 when BaseItemId(7) returns 5.
		/// </summary>
		public static Func<TCellMessage, bool> FilterByBaseItemId(int baseItemId)
		{
			return delegate(TCellMessage cellMessage) 
			{
				int itemId = cellMessage.BaseCell.itemId;
				return (itemId == baseItemId) || (Singleton<ItemUpgradeManager>.Instance.BaseItemId(itemId) == baseItemId);
			};
		}

		public static Func<TCellMessage, bool> FilterByItemId(int itemId)
		{
			return delegate(TCellMessage cellMessage) 
			{
				return cellMessage.BaseCell.itemId == itemId;
			};
		}

		/// <summary>
		/// A zero category or subcategory acts as a wildcard by copying the item's own value, so
		/// (3, 0) matches every item in category 3 whatever its subcategory; items missing from
		/// CellBoardItemList never match.
		/// </summary>
		public static Func<TCellMessage, bool> FilterByCategory(int category, int subcategory = 0)
		{
			return delegate(TCellMessage cellMessage) 
			{
				var iCellBoard = Singleton<CellBoardItemList>.Instance.LoadById(cellMessage.BaseCell.itemId);
				if (iCellBoard == null) return false;
				int matchCategory = category;
				int matchSubcategory = subcategory;
				if (matchCategory == 0)
					matchCategory = iCellBoard.CellBoardItem.category;
				
				if (matchSubcategory == 0)
					matchSubcategory = iCellBoard.CellBoardItem.subCategory;
				
				return iCellBoard.CellBoardItem.category == matchCategory && matchSubcategory == iCellBoard.CellBoardItem.subCategory;
			};
		}
		#endregion

		/// <summary>
		/// The list of cells on the board.
		/// </summary>
		public List<object> Cells
		{
			get
			{
				return Data.cells;
			}
		}

		public TCellMessage GetCellById(ulong cellId)
		{
			return (TCellMessage)Data.GetCellById(cellId);
		}

		public TCellMessage[] GetCellsWithBaseItemId(int itemId)
		{
			return GetCellsFilteredByCondition(FilterByBaseItemId(itemId));
		}

		public TCellMessage[] GetCellsWithItemId(int itemId)
		{
			return GetCellsFilteredByCondition(FilterByItemId(itemId));
		}

		public TCellMessage[] GetCellsWithCraftId(int craftId)
		{
			return GetCellsFilteredByCondition(FilterByCraftId(craftId));
		}

		public static Func<TCellMessage, bool> FilterByCellId(ulong cellId)
		{
			return delegate(TCellMessage cellMessage) 
			{
				return cellMessage.BaseCell.cellId == cellId;
			};
		}

		public static Func<TCellMessage, bool> FilterByCraftId(int craftId)
		{
			return delegate(TCellMessage cellMessage) 
			{
				return cellMessage.BaseCell.craftId == craftId;
			};
		}

		public TCellMessage[] GetCellsWithItemCategory(int category, int subcategory = 0)
		{
			return GetCellsFilteredByCondition(FilterByCategory(category, subcategory));
		}

		/// <summary>
		/// Visits cells in list order and returns a new array, empty when nothing matches.
		/// </summary>
		public TCellMessage[] GetCellsFilteredByCondition(Func<TCellMessage, bool> filterCondition)
		{
			var matchingCellMessages = new List<TCellMessage>();
			for (var i = 0; i < this.Cells.Count; i++) {
				var cellMessage = (TCellMessage)this.Cells[i];
				if (filterCondition(cellMessage)) {
					matchingCellMessages.Add(cellMessage);
				}
			}

			return matchingCellMessages.ToArray();
		}

		public Vector3 Position
		{
			get
			{
				return Data.Position;
			}
		}

		/// <summary>
		/// First element is always the board's base rect, followed by the rect of each completed
		/// expansion listed in the SharedBoard singleton that SharedExpansionList can resolve;
		/// unknown expansion ids are skipped.
		/// </summary>
		public List<IntRect> ValidBoundingRects
		{
			get 
			{
				if (_cachedValidBoundingRects.IsEmpty()) {
					var baseIntRect = Data.BaseIntRect();
					_cachedValidBoundingRects.Add(baseIntRect);

					var userExpansions = Singleton<SharedBoard>.Instance.UserExpansions;
					if (userExpansions != null && userExpansions.data != null) {

						foreach (var item in userExpansions.data) {
							var expansionId = item.Key;
							var userExpansionMessage = item.Value;
							// Only completed expansions widen the valid area.
							if (userExpansionMessage.IsComplete != true) continue;
							var expansionMessage = Singleton<SharedExpansionList>.Instance.GetExpansionById(expansionId);
							if (expansionMessage == null) continue;
							_cachedValidBoundingRects.Add(expansionMessage.BaseExpansion.IntBoundingRect);
						}
					}
				}

				return _cachedValidBoundingRects;
			}
		}

		/// <summary>
		/// Union of the valid rects, e.g. base (x 0, y 0, w 10, h 10) plus expansion (x 10, y 0, w
		/// 5, h 10) gives minX 0, minY 0, maxX 15, maxY 10, so the rect (0, 0, 15, 10); if `Data`
		/// is null and nothing is cached, reading `Value` on the empty nullable throws.
		/// </summary>
		public IntRect BoundingRect
		{
			get 
			{
				if (!_cachedBoundingRect.HasValue && Data != null && !ValidBoundingRects.IsEmpty()) {
					int minX = ValidBoundingRects[0].x;
					int minY = ValidBoundingRects[0].y;
					int maxX = ValidBoundingRects[0].xMax;
					int maxY = ValidBoundingRects[0].yMax;
					for (int i = 1; i < ValidBoundingRects.Count; i++) {
						minX = Math.Min(minX, ValidBoundingRects[i].x);
						minY = Math.Min(minY, ValidBoundingRects[i].y);
						maxX = Math.Max(maxX, ValidBoundingRects[i].xMax);
						maxY = Math.Max(maxY, ValidBoundingRects[i].yMax);
					}

					int width = maxX - minX;
					int height = maxY - minY;

					_cachedBoundingRect = new IntRect(minX, minY, width, height);
				}

				return _cachedBoundingRect.Value;
			}
		}

		public Vector2 Center
		{
			get 
			{
				return BoundingRect.floatRect.center;
			}
		}

		/// <summary>
		/// Both caches must be cleared together, or `BoundingRect` would keep a union of rects that
		/// no longer apply.
		/// </summary>
		public void ClearBoundingRectCache()
		{
			_cachedBoundingRect = null;
			_cachedValidBoundingRects.Clear();
		}

		public GroundMessage Ground
		{
			get
			{
				return Data.ground;
			}
		}

		public WallFeatureMessage Walls
		{
			get
			{
				return Data.walls;
			}
		}

		public UserItemDictionaryMessage UserItems
		{
			get
			{
				// Created on first read so callers never receive null.
				if (Data.userItems == null)
				{
					Data.userItems = new UserItemDictionaryMessage();
				}
				return Data.userItems;
			}
		}

		public UserExpansionDictionaryMessage UserExpansions
		{
			get
			{
				return Data.UserExpansions;
			}
		}

		public List<int> UserPurchasedItems
		{
			get
			{
				return Data.userPurchasedItems;
			}
		}

		public string Description
		{
			get
			{
				// Produces text such as "Board v3 (w:40,h:30)".
				return string.Format("Board v{0} (w:{1},h:{2})", Data.boardVersion, Data.ServerWidth, Data.ServerHeight);
			}
		}

		public bool IsAlreadyPurchasedItem(int itemID)
		{
			return UserPurchasedItems.Contains(itemID);
		}

		/// <summary>
		/// A cell counts as purchased simply by being present on the board.
		/// </summary>
		public bool IsAlreadyPurchasedCell(ulong cellId)
		{
			var cell = GetCellById(cellId);
			return cell != null;
		}

		/// <summary>
		/// Returns false for a duplicate, so ids added through here appear once each.
		/// </summary>
		public bool AddPurchasedItem(int itemID)
		{
			if (IsAlreadyPurchasedItem(itemID))
				return false;
			
			UserPurchasedItems.Add(itemID);
			return true;
		}

		public UserExpansionMessage UserExpansion(int expansionId)
		{
			UserExpansionMessage userExpansion = null;
			// TryGetValue leaves the result null when the id is absent.
			UserExpansions.data.TryGetValue(expansionId, out userExpansion);
			return userExpansion;
		}

		public void AddUserExpansion(UserExpansionMessage expansion)
		{
			// Dictionary.Add throws if the expansion id is already present.
			UserExpansions.data.Add(expansion.expansionId, expansion);
		}

		// the caller should set the new position and rotation to the displayed cell -
		// this step makes it so we save the position & rotation and change event if a change occurred,
		// but don't save it if you haven't pressed 'Save' (it makes it so scrubbing through a change doesn't cause an event generation)

		// returns true if there was actual movement (so something needs to be saved)
		public bool SetCellPosition(ulong cellId, Vector3 position, Quaternion rotation)
		{
			// An unknown id returns false and records no event.
			var cell = GetCellById(cellId);
			if (cell == null) return false;

			// Unity's == on Vector3 and Quaternion is approximate, so tiny differences count as no
			// movement and produce no event.
			if (position == cell.BaseCell.Position && rotation == cell.BaseCell.Rotation)
				return false; // no actual movement needed to be saved

			// Set server position & rotation
			cell.BaseCell.Position = position;
			cell.BaseCell.Rotation = rotation;

			// Add move cell change event
			var cellChange = new MoveCellChangeEventMessage(cell.BaseCell);
			Singleton<ChangeEventController>.Instance.AddChangeEvent(cellChange);
			return true;
		}
			
		public void AddCell(TCellMessage cellMessage)
		{
			Data.AddCell(cellMessage);
		}
			
		public void RemoveCell(ulong cellId)
		{
			Data.RemoveCell(cellId);
		}

		/// <summary>
		/// Three conditions must all hold: the cell exists, its item is known and marked storable,
		/// and storage has space left for that item.
		/// </summary>
		public bool CanStoreCell(ulong cellId)
		{
			var cell = GetCellById(cellId);
			if (cell == null) return false;

			// Make sure this item is storable and doesn't have any ties to other systems (i.e. ztower, crafting, farming, expansion)
			CellBoardItemList cellBoardItemList = Singleton<CellBoardItemList>.Instance;
			if (!cellBoardItemList.ContainsKey(cell.BaseCell.itemId)) return false;
			ICellBoardItemMessage itemMessage = cellBoardItemList[cell.BaseCell.itemId];
			if (!itemMessage.CellBoardItem.IsStorable) return false;

			// Make sure there is room in storage for this
			if (BoardStorageManager.Instance.GetAvailableSpaceForItem(cell.BaseCell.itemId) <= 0) return false;

			return true;
		}

		public bool StoreCell(ulong cellId)
		{
			if (!CanStoreCell(cellId)) return false;

			// Not null here, because CanStoreCell has just confirmed the cell exists.
			var cell = GetCellById(cellId);

			// Store it in the board storage
			if (!BoardStorageManager.Instance.StoreBoardItem(cell.BaseCell.itemId)) return false;

			// Record a StoreCell change event.
			var storeCellEvent = new StoreCellChangeEventMessage(cell.BaseCell.cellId);
			// The event is recorded only after storage has accepted the item, so a refused store
			// leaves no change event.
			Singleton<ChangeEventController>.Instance.AddChangeEvent(storeCellEvent);

			return true;
		}

		#region Constants
		/// <summary>
		/// Always 1, whatever the instance.
		/// </summary>
		public int BoardId { get { return 1; } }
		#endregion
	}
}
