/*
 * Drives the build menu. On start it lists one button per category slot, and clicking a slot lists
 * that slot's base items with price, storage count, lock state and upgrade chain. Clicking an item
 * routes it by category into ground editing, wall editing, wall-decoration placement, or new-cell
 * creation followed by editing. The open slot index is remembered so that a storage change
 * rebuilds the same list while the component is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.CellBoard;
using Belsavel.Core;
using Belsavel.Events;
using Belsavel.Items;

namespace Belsavel.Market
{
	public class BuildMenuView : MonoBehaviour
	{
		public Button categoryButtonPrefab;
		public Button itemButtonPrefab;
		public Transform categoriesHolder;
		public Transform itemsHolder;
		public int groundCategory;
		public int wallCategory;
		public int wallDecoCategory;

		/// <summary>
		/// -1 means no category has been opened yet, so storage changes are ignored until one is
		/// shown.
		/// </summary>
		private int _shownCategory = -1;

		void Start()
		{
			ShowCategories();
		}

		void OnEnable()
		{
			BoardStorageManager.OnStorageChanged += HandleOnStorageChanged;
		}

		void OnDisable()
		{
			BoardStorageManager.OnStorageChanged -= HandleOnStorageChanged;
		}

		private void HandleOnStorageChanged()
		{
			if (_shownCategory >= 0)
			{
				ShowCategory(_shownCategory);
			}
		}

		public void ShowCategories()
		{
			Clear(categoriesHolder);
			List<ICategorySlotMessage> slots = new List<ICategorySlotMessage>();
			Singleton<CategorySlotList>.Instance.CopyCategorySlotsToList(slots);
			for (int i = 0; i < slots.Count; i++)
			{
				// Copies the loop variable, because a for loop shares one i across iterations.
				// Without the copy, every listener would call ShowCategory(slots.Count).
				int slotIndex = i;
				Button button = AddButton(categoriesHolder, categoryButtonPrefab, "Category" + slotIndex, slots[i].BaseCategorySlot.name);
				button.onClick.AddListener(() => ShowCategory(slotIndex));
			}
		}

		public void ShowCategory(int slotIndex)
		{
			// Set before the lookup, so a missing slot still becomes the remembered category and
			// leaves the item list empty.
			_shownCategory = slotIndex;
			Clear(itemsHolder);
			ICategorySlotMessage slot = Singleton<CategorySlotList>.Instance.LoadByIndex(slotIndex);
			if (slot == null)
			{
				return;
			}
			foreach (ICellBoardItemMessage item in ItemsInSlot(slot.BaseCategorySlot))
			{
				int itemId = item.BaseItem.itemId;
				int stored = BoardStorageManager.Instance.GetNumberInStorage(itemId);
				// Favor-point prices read as gems and every other currency as cash, e.g. a cost of
				// 50 in FAVORPOINTS shows as 50 gems.
				string price = item.GetCurrencyCost() + (item.GetCurrencyType() == Belsavel.Currency.CurrencyManager.CurrencyType.FAVORPOINTS ? " gems" : " cash");
				string upgrades = string.Join(", ", UpgradeChain(itemId).Select(upgrade => upgrade.BaseItem.name));
				// Example label: Lamp, 50 cash, 2 in storage, locked, upgrades to Lamp II, Lamp
				// III. The storage, locked and upgrade parts appear only when they apply.
				Button button = AddButton(itemsHolder, itemButtonPrefab, "Item" + itemId, item.BaseItem.name + ", " + price + (stored > 0 ? ", " + stored + " in storage" : "") + (item.IsUnlocked ? "" : ", locked")
					+ (upgrades.Length > 0 ? ", upgrades to " + upgrades : ""));
				// Items still in storage stay clickable even when locked.
				button.interactable = item.IsUnlocked || stored > 0;
				button.onClick.AddListener(() => Buy(itemId));
			}
		}

		public void Buy(int itemId)
		{
			// The checks run in this order and the first match wins, so if two category fields
			// hold the same value, ground editing takes precedence.
			int category = Singleton<CellBoardItemList>.Instance.LoadById(itemId).CellBoardItem.category;
			if (category == groundCategory)
			{
				BoardCellFactory.Instance.EnterGroundEditModeWithId(itemId);
				return;
			}
			if (category == wallCategory)
			{
				EventManager.BroadcastEvent(new EnterWallEditModeEvent(itemId));
				return;
			}
			if (category == wallDecoCategory)
			{
				EventManager.BroadcastEvent(new InstantiateWallDecoItemEvent(itemId, EditItemView.Instance.Edit));
				return;
			}
			BoardCellFactory.Instance.CreateCell(itemId, delegate(Cell cell) {
				EditItemView.Instance.Edit(cell);
			});
		}

		public static IEnumerable<ICellBoardItemMessage> ItemsInSlot(CategorySlotMessage slot)
		{
			// Keeps only items that are their own upgrade base, so higher levels show up only
			// through UpgradeChain. A pair with subcategory 0 matches any subcategory of its
			// category: (3, 0) matches all category 3 items, while (3, 2) needs subCategory 2. The
			// query is lazy and ordered by item id.
			ItemUpgradeManager upgrades = Singleton<ItemUpgradeManager>.Instance;
			return Singleton<CellBoardItemList>.Instance.Items.Cast<ICellBoardItemMessage>()
				.Where(item => upgrades.BaseItemId(item.BaseItem.itemId) == item.BaseItem.itemId)
				.Where(item => slot.categorySubcategoryPairs.Any(pair => pair.category == item.CellBoardItem.category && (pair.subcategory == 0 || pair.subcategory == item.CellBoardItem.subCategory)))
				.OrderBy(item => item.BaseItem.itemId);
		}

		/// <summary>
		/// Lazily yields each successive next-level item after itemId, excluding itemId itself,
		/// until NextLevelItem returns null. An item with no upgrade yields nothing.
		/// </summary>
		public static IEnumerable<ICellBoardItemMessage> UpgradeChain(int itemId)
		{
			ICellBoardItemMessage next = Singleton<ItemUpgradeManager>.Instance.NextLevelItem(itemId);
			while (next != null)
			{
				yield return next;
				next = Singleton<ItemUpgradeManager>.Instance.NextLevelItem(next.BaseItem.itemId);
			}
		}

		private static Button AddButton(Transform holder, Button prefab, string name, string label)
		{
			Button button = Instantiate(prefab.gameObject, holder).GetComponent<Button>();
			button.name = name;
			button.GetComponentInChildren<Text>().text = label;
			return button;
		}

		private static void Clear(Transform holder)
		{
			for (int i = holder.childCount - 1; i >= 0; i--)
			{
				Destroy(holder.GetChild(i).gameObject);
			}
		}
	}
}
