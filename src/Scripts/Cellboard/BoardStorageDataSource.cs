/*
 * Tracks the storage cells on the board grouped by storage type and answers capacity questions
 * from them. Cells are registered and removed one at a time. A type's entry disappears with its
 * last cell, so any remaining key has at least one cell. Storage type 0 counts as unlimited.
 * StoredUserItems exposes the user items held by the shared board.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belsavel.CellBoard
{
	public class BoardStorageDataSource
	{
		private Dictionary<int, HashSet<StorageCellBehaviour>> _storageCellsOnBoard;

		public BoardStorageDataSource()
		{
			_storageCellsOnBoard = new Dictionary<int, HashSet<StorageCellBehaviour>>();
		}

		/// <summary>
		/// Type 0 reports 1000000, a type with no cell on the board reports 0, and any other type
		/// reports the capacity of one cell of that type.
		/// </summary>
		public virtual int GetCapacityForStorageType(int storageType)
		{
			if(HasUnlimitedCapacityForStorageType(storageType)) {
				return 1000000;
			}

			var cell = GetAnyCellWithStorageType(storageType);
			if(cell == null) {
				return 0;
			}
			return cell.GetCapacity();
		}

		public bool HasUnlimitedCapacityForStorageType(int storageType)
		{
			return storageType == 0;
		}

		// used by the add-ons-view to show storage-related information
		public StorageCellBehaviour GetFirstStorageCellOnBoard()
		{
			// Requires at least one registered cell; Enumerable.First throws on an empty
			// dictionary.
			var storageType = _storageCellsOnBoard.Keys.First();
			return _storageCellsOnBoard[storageType].First();
		}

		// used when storag-capacities with different storage-types are found
		public StorageCellBehaviour GetAnyCellWithStorageType(int storageType)
		{
			if(!_storageCellsOnBoard.ContainsKey(storageType)) {
				return null;
			}
			// The key check guarantees a non-empty set; which cell comes back is arbitrary since
			// HashSet order is unspecified.
			var storageCell = _storageCellsOnBoard[storageType].First();
			return storageCell;
		}

		public void Clear()
		{
			_storageCellsOnBoard.Clear();
		}

		public void AddStorageCell(StorageCellBehaviour storageCell)
		{
			if(!_storageCellsOnBoard.ContainsKey(storageCell.StorageType)) {
				_storageCellsOnBoard[storageCell.StorageType] = new HashSet<StorageCellBehaviour>();
			}
			// Adding the same cell twice leaves one entry because the set ignores duplicates.
			_storageCellsOnBoard[storageCell.StorageType].Add(storageCell);
		}

		public void RemoveStorageCell(StorageCellBehaviour storageCell)
		{
			var storageType = storageCell.StorageType;
			// Removing a cell of an unregistered type does nothing.
			if(!_storageCellsOnBoard.ContainsKey(storageType)) {
				return;
			}

			_storageCellsOnBoard[storageType].Remove(storageCell);
			if(_storageCellsOnBoard[storageType].Count == 0) {
				_storageCellsOnBoard.Remove(storageType);
			}
		}

		public virtual Dictionary<int, UserItemMessage> StoredUserItems {
			get {
				// Without user items, callers get a new empty dictionary instead of null.
				if(Singleton<SharedBoard>.Instance.UserItems == null) {
					return new Dictionary<int, UserItemMessage>();
				}
				return Singleton<SharedBoard>.Instance.UserItems.data;
			}
		}
	}
}
