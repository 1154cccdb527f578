/*
 * Describes the next upgrade of one item. The constructor looks up the next level through
 * ItemUpgradeManager and collects its parts, plus a cash part when the upgrade's cost is positive.
 * The properties report whether the upgrade is available and what it costs. BuyAllParts pays for
 * the whole part list in favor points, queues a change event, grants the parts and raises
 * UpgradeModelChanged. With no upgrade, the part list stays empty and UpgradeUnlockLevel is
 * Int32.MaxValue.
 */
using System;
using UnityEngine;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Currency;
using Belsavel.UI;
using Belsavel.UI.Tooltips;

namespace Belsavel.Items
{
	public class ItemUpgradeModel
	{
		#region Properties

        public delegate void UpgradeModelCallback(ItemUpgradeModel sender);
        /// <summary>
        /// Starts with an empty delegate, so raising the event needs no null check.
        /// </summary>
        public event UpgradeModelCallback UpgradeModelChanged = delegate { };

        [SerializeField]
        protected ICellBoardItemMessage _upgradedInventoryItem;

		private int _cellId;
		private ConstructablePartList _partsForUpgrade;
		
		#endregion
        
		#region API

		public ItemUpgradeModel(int itemId)
		{
			_upgradedInventoryItem = Singleton<ItemUpgradeManager>.Instance.NextLevelItem(itemId);
			_partsForUpgrade = new ConstructablePartList();

			if (_upgradedInventoryItem != null)
			{
				_partsForUpgrade.AppendParts(_upgradedInventoryItem.CellBoardItem.Parts);
				
				if (_upgradedInventoryItem.CellBoardItem.cost > 0) 
				{
					_partsForUpgrade.AppendCurrencyPart(CurrencyManager.CurrencyType.CASH, _upgradedInventoryItem.CellBoardItem.cost);
				}
			}
		}
		
		public ICellBoardItemMessage UpgradedItem
		{
			get { return _upgradedInventoryItem; }
		}
		
		public bool HasUpgrade
		{
			get { return UpgradedItem != null; }
		}

		public bool IsUpgradeUnlocked
		{
			get 
			{
				// The upgrade is unlocked only if it exists, all its parts are unlocked, and the
				// upgraded item itself is unlocked.
				return HasUpgrade && PartsForUpgrade.AllPartsUnlocked && _upgradedInventoryItem.IsUnlocked;
			}
		}

		public int UpgradeUnlockLevel
		{
			get 
			{
				// With no upgrade this returns Int32.MaxValue, so a check of level >=
				// UpgradeUnlockLevel is never met.
				return HasUpgrade ? _upgradedInventoryItem.CellBoardItem.minLevel : Int32.MaxValue;
			}
		}

		public bool NeedsParts
		{
			get
			{
				return PartsForUpgrade.NeedsParts;
			}
		}

		public int BuyAllCost				
		{ 
			get 
			{ 						
				return PartsForUpgrade.BuyAllCost;
			}
		}
		
		public ConstructablePartList PartsForUpgrade
		{
			get { return _partsForUpgrade; }
		}
		
		public bool BuyAllParts()
		{
			// Affordability in favor points is checked before anything changes. On failure,
			// nothing is queued, granted or spent.
			int costToUpgrade = BuyAllCost;
            if (!Singleton<CurrencyManager>.Instance.CheckIfUserCanAfford(costToUpgrade, CurrencyManager.CurrencyType.FAVORPOINTS))
            {
                return false;
            }

			// The storage capacity of the upgraded item goes into the change event. It is 0 when
			// there is no upgrade or the item has no storage.
			int capacity = 0;
			if (_upgradedInventoryItem != null && _upgradedInventoryItem.CellBoardItem.storage != null)
			{
				capacity = _upgradedInventoryItem.CellBoardItem.storage.capacity;
			}
			
			BuyAllItemsChangeEventMessage message = PartsForUpgrade.CreateBuyAllItemsChangeEventMessage(BuyAllItemsChangeEventSource.UPGRADE, capacity);
			Singleton<ChangeEventController>.Instance.AddChangeEvent(message);

            PartsForUpgrade.GrantAll();
			Singleton<CurrencyManager>.Instance.SpendCurrency(costToUpgrade, CurrencyManager.CurrencyType.FAVORPOINTS);
			
			UpgradeModelChanged(this);
			return true;
		}
		
		public int BuyAllPartsCurrencyMissing
		{
			get
			{
				return Singleton<CurrencyManager>.Instance.CurrencyMissing(BuyAllCost, CurrencyManager.CurrencyType.FAVORPOINTS);
			}
		}
		
		public bool UseAllParts()
		{
			return PartsForUpgrade.SpendAll();
		}

		#endregion
	}
}
