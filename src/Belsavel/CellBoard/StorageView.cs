/*
 * Lists one discard button per stored item type and discards one unit when a button is pressed. It
 * rebuilds on enable, on storage changes and when the initial cells are added. Each rebuild
 * destroys all old buttons. If the shared board has data, it then adds buttons for items with a
 * positive count, sorted by id, whose storage cell allows discarding.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Items;

namespace Belsavel.CellBoard
{
	public class StorageView : MonoBehaviour
	{
		public Button discardButtonPrefab;
		public Transform itemsHolder;

		void OnEnable()
		{
			BoardStorageManager.OnStorageChanged += Refresh;
			BoardManager.OnInitialCellsAddedToBoard += HandleOnInitialCellsAddedToBoard;
			Refresh();
		}

		void OnDisable()
		{
			BoardStorageManager.OnStorageChanged -= Refresh;
			BoardManager.OnInitialCellsAddedToBoard -= HandleOnInitialCellsAddedToBoard;
		}

		private void HandleOnInitialCellsAddedToBoard(System.Collections.Generic.List<Cell> cells)
		{
			Refresh();
		}

		public void Refresh()
		{
			// Destroy takes effect after the current frame, so the old and new buttons briefly
			// share the holder.
			for (int i = itemsHolder.childCount - 1; i >= 0; i--)
			{
				Destroy(itemsHolder.GetChild(i).gameObject);
			}
			if (!SharedBoard.IsInstantiated() || !SharedBoard.Instance.HasData())
			{
				return;
			}
			BoardStorageManager storage = BoardStorageManager.Instance;
			foreach (UserItemMessage item in storage.UserItems.Values.Where(i => i.count > 0).OrderBy(i => i.itemId).ToList())
			{
				// The click lambda captures this local, so each button discards its own item.
				int itemId = item.itemId;
				StorageCellBehaviour storageCell = storage.GetStorageCellForType(storage.GetStorageTypeForItem(itemId));
				if (storageCell == null || !storageCell.IsDiscardingEnabled)
				{
					continue;
				}
				ICellBoardItemMessage itemInfo = CellBoardItemList.Instance.LoadById(itemId);
				Button button = Instantiate(discardButtonPrefab.gameObject, itemsHolder).GetComponent<Button>();
				button.name = "Discard" + itemId;
				// The label falls back to the numeric id when the item list has no entry, giving
				// text like "42 x3".
				button.GetComponentInChildren<Text>().text = (itemInfo != null ? itemInfo.BaseItem.name : itemId.ToString()) + " x" + item.count;
				button.onClick.AddListener(() => Discard(itemId));
			}
		}

		public void Discard(int itemId)
		{
			BoardStorageManager storage = BoardStorageManager.Instance;
			StorageCellBehaviour storageCell = storage.GetStorageCellForType(storage.GetStorageTypeForItem(itemId));
			if (storageCell != null && storageCell.IsDiscardingEnabled)
			{
				storageCell.DiscardItem(itemId, 1);
			}
		}
	}
}
