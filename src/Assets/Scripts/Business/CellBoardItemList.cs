/*
 * Extends the item list with a two-way map between currency types and the cell-board items that
 * stand for them, and with a search by entity. Awake creates both maps, and they are rebuilt from
 * scratch on every game context update that carries the "Items" key. During a rebuild, each item
 * whose reward is cash loot registers CASH against its item id. GetCurrencyType returns NONE for
 * ids that were never registered, and GetCurrencyItemId returns whatever GetValueOrDefault yields
 * for a missing key.
 */
using UnityEngine;
using System.Collections;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Currency;
using System.Collections.Generic;

namespace Belsavel.Items
{
	public class CellBoardItemList : BaseItemList<ICellBoardItemMessage, CellBoardItemList>
	{
		
		/// <summary>
		/// Together with the next field, this forms a one-to-one pairing that RegisterCurrency
		/// keeps in step: an entry in one map always has its mirror in the other.
		/// </summary>
		private Dictionary<CurrencyManager.CurrencyType, int> _currencyTypeToItemIdMap;
		private Dictionary<int, CurrencyManager.CurrencyType> _itemIdToCurrencyTypeMap;
		
		#region API
		
		public CellBoardItemList() : base()
		{
		}
		
		void Awake()
		{
			GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
			_currencyTypeToItemIdMap = new Dictionary<CurrencyManager.CurrencyType, int>();
			_itemIdToCurrencyTypeMap = new Dictionary<int, CurrencyManager.CurrencyType>();
		}
		
		protected override void OnDestroy()
		{
			GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
			ClearMaps();
		}
		
		void ClearMaps()
		{
			_currencyTypeToItemIdMap.Clear();
			_itemIdToCurrencyTypeMap.Clear();
		}
		
		void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
		{
			// Updates without the "Items" key leave the maps untouched.
			if (updatedKeys.ContainsKey("Items"))
			{
				ItemDictionaryMessage itemDictionary = (ItemDictionaryMessage)updatedKeys["Items"];
				ConstructCurrencyItemMap(itemDictionary.data.Values);
			}
		}
		
		/// <summary>
		/// Reads the item collection from the update payload rather than from Data, and clears both
		/// maps first so items removed from the payload lose their currency.
		/// </summary>
		void ConstructCurrencyItemMap(ICollection items)
		{
			ClearMaps();
			
			foreach (object item in items)
			{
				ICellBoardItemMessage itemMessage = (ICellBoardItemMessage)item;
				RewardItemMessage rewardItem = itemMessage.CellBoardItem.rewardItem;
				
				// Items with no reward item are skipped.
				if (rewardItem == null)
				{
					continue;
				}
				
				RewardItemMessage.ItemRewardType type = rewardItem.rewardType;
				if (type == RewardItemMessage.ItemRewardType.ITEM_REWARD_TYPE_LOOT_CASH)
				{
					RegisterCurrency(CurrencyManager.CurrencyType.CASH, itemMessage.BaseItem.itemId);
				}
			}
		}
		
		/// <summary>
		/// The first registration wins. For example, if items 7 and 9 both grant cash loot,
		/// whichever is enumerated first claims CASH, and GetCurrencyType for the other returns
		/// NONE.
		/// </summary>
		void RegisterCurrency(CurrencyManager.CurrencyType currencyType, int itemId)
		{
			if (_currencyTypeToItemIdMap.ContainsKey(currencyType))
			{
				return;
			}
			
			if (_itemIdToCurrencyTypeMap.ContainsKey(itemId))
			{
				return;
			}
			
			_currencyTypeToItemIdMap.Add(currencyType, itemId);
			_itemIdToCurrencyTypeMap.Add(itemId, currencyType);
		}
		
		public int GetCurrencyItemId(CurrencyManager.CurrencyType currencyType)
		{
			return _currencyTypeToItemIdMap.GetValueOrDefault<CurrencyManager.CurrencyType, int>(currencyType);
		}
		
		public CurrencyManager.CurrencyType GetCurrencyType(int itemId)
		{
			if (_itemIdToCurrencyTypeMap.ContainsKey(itemId))
			{
				return _itemIdToCurrencyTypeMap.GetValueOrDefault<int, CurrencyManager.CurrencyType>(itemId);
			}
			
			return CurrencyManager.CurrencyType.NONE;
		}

		/// <summary>
		/// Scans every item and its entities linearly. The break stops after the first match, so an
		/// item appears at most once even if it lists the entity twice.
		/// </summary>
		public List<ICellBoardItemMessage> GetCellBoardItemsWithEntity(int entityId)
		{
			List<ICellBoardItemMessage> cellBoardItems = new List<ICellBoardItemMessage>();
			
			var enumerator = Data.data.GetEnumerator();
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, object> kvp = enumerator.Current;
				ICellBoardItemMessage cellBoardItemMessage = (ICellBoardItemMessage)kvp.Value;
				foreach (EntityMessage entity in cellBoardItemMessage.CellBoardItem.Entities)
				{
					if (entity.entityId == entityId)
					{
						cellBoardItems.Add(cellBoardItemMessage);
						break;
					}
				}
			}
			
			return cellBoardItems;
		}
		
		#endregion
	}
}
