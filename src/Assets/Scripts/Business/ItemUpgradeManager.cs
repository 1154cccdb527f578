/*
 * Builds upgrade chains from cell-board items. An item with a positive requirementItemId is the
 * next level of the item it requires, and an item without one starts a chain.
 * ConstructMapWithItems runs in Awake on the current CellBoardItemList items, and again on every
 * context update with the "Items" key, discarding the old maps first. _upgradeMap links an item
 * forward to its upgrade. _itemToBaseMap links an upgrade back to its previous level and that
 * level's number. Every query walks one of these two maps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.GameContext;


namespace Belsavel.Items
{
	public class ItemUpgradeManager : Singleton<ItemUpgradeManager>
	{
		#region Properties

		/// <summary>
		/// The back-link stored for an upgraded item. baseItem is the item one level below, not the
		/// chain root, and level is the level of that lower item.
		/// </summary>
		public class ItemUpgradeInfo
		{
			public ICellBoardItemMessage baseItem;
			public int level;
		}
		
		/// <summary>
		/// Keyed by requirementItemId. Each item may have only one direct upgrade, because a second
		/// item requiring the same id makes Add throw.
		/// </summary>
		Dictionary<int, ICellBoardItemMessage> _upgradeMap;
		Dictionary<int, ItemUpgradeInfo> _itemToBaseMap;
		#endregion
		
		#region API
		
		void Awake()
		{	
			GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
			ConstructMapWithItems(Singleton<CellBoardItemList>.Instance.Items);
		}

		protected override void OnDestroy()
		{
			GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
			Clear();

			base.OnDestroy();
		}

		void Clear()
		{
			if (_upgradeMap != null) 
			{
				_upgradeMap.Clear(); 
				_upgradeMap = null;
			}

			if (_itemToBaseMap != null) 
			{
				_itemToBaseMap.Clear();
				_itemToBaseMap = null;
			}
		}
		
		void ConstructMapWithItems(ICollection items)
		{
			Clear();
			
			_upgradeMap = new Dictionary<int, ICellBoardItemMessage>();
			_itemToBaseMap = new Dictionary<int, ItemUpgradeInfo>();

			List<ICellBoardItemMessage> allBaseItems = new List<ICellBoardItemMessage>();
			foreach (object obj in items)
			{
				ICellBoardItemMessage item = (ICellBoardItemMessage)obj;
				// A requirement id of zero or less means the item has no requirement, so it
				// becomes a chain root at level 1.
				if (item.CellBoardItem.requirementItemId > 0)
				{
					_upgradeMap.Add(item.CellBoardItem.requirementItemId, item);
				}
				else
				{
					allBaseItems.Add(item);
				}
			}
			
			// traversing down all items now
			foreach (ICellBoardItemMessage baseItem in allBaseItems)
			{
				// Example: A is a root, B requires A, and C requires B. Walking from A stores B ->
				// {A, 1} and then C -> {B, 2}, and the walk stops because nothing requires C.
				int level = 1;
				int currentItemId = baseItem.BaseItem.itemId;
				ICellBoardItemMessage currentLevelItem = baseItem;
				
				ICellBoardItemMessage upgradeLevelItem = _upgradeMap.GetValueOrDefault<int, ICellBoardItemMessage>(currentItemId);
				while (upgradeLevelItem != null)
				{
					int nextLevelItemId = upgradeLevelItem.BaseItem.itemId;
					
					var nextUpgradeInfo = new ItemUpgradeInfo();
					nextUpgradeInfo.baseItem = currentLevelItem;
					nextUpgradeInfo.level = level;

					_itemToBaseMap.Add(nextLevelItemId, nextUpgradeInfo);
					
					level += 1;
					currentItemId = nextLevelItemId;
					currentLevelItem = upgradeLevelItem;
					
					// fetch the next level
					upgradeLevelItem = _upgradeMap.GetValueOrDefault<int, ICellBoardItemMessage>(currentItemId);
				}
			}
		}
				
		void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
		{
			if (updatedKeys.ContainsKey("Items"))
			{
				ItemDictionaryMessage itemDictionary = (ItemDictionaryMessage)updatedKeys["Items"];
				ConstructMapWithItems(itemDictionary.data.Values);
			}
		}
		
		/// <summary>
		/// Returns the level of the item below, or 0 for roots and unknown ids, so ItemLevel
		/// returns 1 for both.
		/// </summary>
		int PreviousLevelItemLevel(int itemId)
		{
			ItemUpgradeInfo info = _itemToBaseMap.GetValueOrDefault<int, ItemUpgradeInfo>(itemId);
			if (info != null)
			{
				return info.level;
			}
			
			return 0;
		}
		
		/// <summary>
		/// The loop in ConstructMapWithItems relies on this returning null when an item has no
		/// upgrade.
		/// </summary>
		public ICellBoardItemMessage NextLevelItem(int itemId)
		{
			return _upgradeMap.GetValueOrDefault<int, ICellBoardItemMessage>(itemId);
		}
		
		public int NextLevelItemId(int itemId)
		{
			ICellBoardItemMessage item = NextLevelItem(itemId);
			if (item != null)
			{
				return item.BaseItem.itemId;
			}
			
			return 0;
		}
		
		public ICellBoardItemMessage PreviousLevelItem(int itemId)
		{
			ItemUpgradeInfo info = _itemToBaseMap.GetValueOrDefault<int, ItemUpgradeInfo>(itemId);
			return (info != null) ? (info.baseItem) : null;
		}
		
		public int PreviousLevelItemId(int itemId)
		{
			ICellBoardItemMessage item = PreviousLevelItem(itemId);
			if (item != null) 
			{
				return item.BaseItem.itemId;
			}
			
			return 0;
		}
		
		/// <summary>
		/// Starts from the item itself (null if the list does not know it) and follows back-links
		/// to the chain root. In the A, B, C example it goes C -&gt; B -&gt; A and returns A.
		/// </summary>
		public ICellBoardItemMessage BaseItem(int itemId)
		{
			ItemUpgradeInfo info = _itemToBaseMap.GetValueOrDefault<int, ItemUpgradeInfo>(itemId);
			CellBoardItemList itemList = Singleton<CellBoardItemList>.Instance;
			ICellBoardItemMessage item = itemList.LoadById(itemId);
			while (info != null)
			{
				item = info.baseItem;
				info = _itemToBaseMap.GetValueOrDefault<int, ItemUpgradeInfo>(item.BaseItem.itemId);
			}

			return item;
		}
		
		/// <summary>
		/// True for roots. For an id unknown to both maps and the list, BaseItemId returns 0, so
		/// the result is true only when the id itself is 0.
		/// </summary>
		public bool IsBaseItem(int itemId)
		{
			return BaseItemId(itemId) == itemId;
		}
		
		public int BaseItemId(int itemId)
		{
			ICellBoardItemMessage item = BaseItem(itemId);
			if (item != null)
			{
				return item.BaseItem.itemId;
			}
			
			return 0;
		}
		
		public int ItemLevel(int itemId)
		{
			return PreviousLevelItemLevel(itemId) + 1;
		}
		
		/// <summary>
		/// Follows forward links to the top of the chain and returns that item's level. In the A,
		/// B, C example this gives 3 from any of the three.
		/// </summary>
		public int TotalUpgradeLevels(int itemId)
		{
			for (ICellBoardItemMessage nextLevelItem = NextLevelItem(itemId); nextLevelItem != null; nextLevelItem = NextLevelItem(itemId))
			{
				itemId = nextLevelItem.BaseItem.itemId;
			}
			
			return ItemLevel(itemId);
		}

		#endregion
	}
}
