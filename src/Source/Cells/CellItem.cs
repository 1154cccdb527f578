/*
 * Loads and tracks the prefab shown for a cell's catalog item. SetupWithCell looks the cell's item
 * up and raises CellItemLoadFailed when it is unknown. Otherwise it records the item data, layer,
 * name and prefab name before reloading. The load goes through an ItemInstantiator whose callback
 * stores the new object, puts it on the cell's layer and raises CellItemLoaded. The accessor
 * properties read the cached item data.
 */
using Belsavel.Core;
using Belsavel.InputHandling;
using Belsavel.Items;
using UnityEngine;

namespace Belsavel.CellBoard
{
	public class CellItem : MonoBehaviour
	{
		#region Events
		
		public delegate void CellItemLoadedDelegate ();
		
		public event CellItemLoadedDelegate CellItemLoaded = delegate {};
		public event CellItemLoadedDelegate CellItemLoadFailed = delegate {};
		
		#endregion	
		
		#region Serialized Fields
		
		[Range(1f, 100f)]
		[Tooltip("Multiplier which changes the bound for camera frustum culling")]
		public float cullingBoundMultiplier = 2f;
		
		[Range(0.5f, 10f)]
		[Tooltip("Bound height used for custom frustum culling")]
		public float cameraCullingHeight;
		
		[Tooltip("Height of the cell's box collider.")]
		public float colliderHeight = 2f;
		
		#endregion

		#region Properties
		
		private int _cellLayer = 0;

		[SerializeField]
		private ItemInstantiator _itemInstantiator;
		
		private GameObject _loadedItem = null;
		public GameObject LoadedItem {
			get { return _loadedItem; }
		}
		
		private bool _itemVisible = false;

        [SerializeField]
        public ICellBoardItemMessage ItemInfo { get; private set; }

		private string _requestedItemNameToLoad;
		
		private string _itemPrefabName;

		#endregion
		
		#region Public Methods
		
		public void ReloadItem()
		{
			UnloadItem();
			LoadItemIfNecessary();
		}

		#endregion
		
		#region Private Methods
		
		private void LoadItemIfNecessary()
		{
			// Skips a second request while a load of the same prefab name is still pending; the
			// pending name is cleared in the load callback.
			if (!string.IsNullOrEmpty(_requestedItemNameToLoad) && _requestedItemNameToLoad.Equals(_itemPrefabName))
			{
				return;
			}
			
			_itemInstantiator.StopLoading();
			
			_itemInstantiator.InstantiateItem(_itemPrefabName, (newItem) => {
				_requestedItemNameToLoad = null;
				
				_loadedItem = newItem;
				newItem.SetLayerRecursively(_cellLayer);
				
				ItemDidLoad();
			});
			
			_requestedItemNameToLoad = _itemPrefabName;
		}
		
		protected virtual void ItemDidLoad() 
		{ 
			CellItemLoaded();
		}
		
		private void UnloadItem()
		{
			Destroy(_loadedItem);
			_loadedItem = null;
		}
		
		#endregion
		
		#region Public Methods
		
		public virtual void SetupWithCell(Cell cell)
		{
			CellBoardItemList itemList = Singleton<CellBoardItemList>.Instance;			
			int itemId = cell.ItemId;
						
			if (!itemList.ContainsKey(itemId))
			{
				// ItemInfo is not assigned on this path, and the component is disabled before the
				// failure event is raised.
				enabled = false;
				CellItemLoadFailed();
				
				return;
			}
			
			ItemInfo = itemList[itemId];
			
			// LayerMask.NameToLayer returns -1 when the name is not a defined layer.
			_cellLayer = LayerMask.NameToLayer(cell.CellItemLayer());
			
			name = cell.gameObject.name;

			if (_itemInstantiator == null)
			{
                _itemInstantiator = this.gameObject.GetOrAddComponent<ItemInstantiator>();
			}
			
			_itemPrefabName = cell.CellItemPrefabName(itemId);

			ReloadItem();
		}
		
		/// <summary>
		/// While ItemInfo is null, each guarded property returns a default: 0, an empty string, or
		/// a 1×1 size.
		/// </summary>
		public int ItemId
		{
			get { return ItemInfo == null ? 0 : ItemInfo.BaseItem.itemId; }
		}
		
		public string Name
		{
			get { return ItemInfo == null ? string.Empty : ItemInfo.BaseItem.name; }
		}
		
		public IntVector2 Size
		{
			get { return ItemInfo == null ? IntVector2.One : ItemInfo.CellBoardItem.Size; }
		}
		
		public int Category
		{
			get { return ItemInfo == null ? 0 : ItemInfo.CellBoardItem.category; }
		}
		
		public int SubCategory
		{
			get { return ItemInfo == null ? 0 : ItemInfo.CellBoardItem.subCategory; }
		}
		
		public int StorageType
		{
			get { return ItemInfo == null ? 0 : Singleton<BoardStorageTypeMap>.Instance.StorageTypeForItem(ItemInfo); }
		}
		
		public int Maturity
		{
			get { return ItemInfo == null ? 0 : ItemInfo.CellBoardItem.maturity; }
		}
		
		/// <summary>
		/// These two read ItemInfo without a null guard, so they need a successful SetupWithCell
		/// first. Example: releaseEndTime 500 at Now 600 gives -100.
		/// </summary>
		public long RemainingTime
		{
			get { return ItemInfo.CellBoardItem.releaseEndTime - TimeUtils.Now; }
		}
		
		public bool IsLimitedTimeItem
		{
			// An item counts as limited only when both release bounds are nonzero.
			get { return ItemInfo.CellBoardItem.releaseStartTime != 0 && ItemInfo.CellBoardItem.releaseEndTime != 0; }
		}

		#endregion
	}
}
