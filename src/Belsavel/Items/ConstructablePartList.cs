/*
 * Collects the item parts and currency amounts needed to build something and compares them with
 * storage and the wallet. Item parts keep their order and may repeat a part id, so MissingQuantity
 * charges the earlier entries of that id against owned stock first. Currency amounts are merged
 * per type. NeedsParts, BuyAllCost, GrantAll and the buy-all message all derive from these missing
 * quantities, and SpendAll removes everything only when nothing is missing.
 */
using System.Collections.Generic;
using Belsavel.CellBoard;
using Belsavel.Core.ChangeEvents;
using Belsavel.Currency;

namespace Belsavel.Items
{
	public class ConstructablePartList
	{
		/// <summary>
		/// Ordered list in which a part id may appear more than once; MissingQuantity accounts for
		/// the repeats.
		/// </summary>
		private List<ItemPartMessage> _parts = new List<ItemPartMessage>();
		private Dictionary<CurrencyManager.CurrencyType, int> _currencyParts = new Dictionary<CurrencyManager.CurrencyType, int>();

		public List<ItemPartMessage> Parts
		{
			get { return _parts; }
		}

		public void AppendParts(ItemPartMessage[] parts)
		{
			if (parts == null)
			{
				return;
			}
			_parts.AddRange(parts);
		}

		/// <summary>
		/// Non-positive amounts are ignored, and repeated calls for one type add up: 50 and then 30
		/// store 80.
		/// </summary>
		public void AppendCurrencyPart(CurrencyManager.CurrencyType currencyType, int amount)
		{
			if (amount <= 0)
			{
				return;
			}
			int current;
			_currencyParts.TryGetValue(currencyType, out current);
			_currencyParts[currencyType] = current + amount;
		}

		/// <summary>
		/// Stock is allocated in list order, with each earlier entry of the same id using up its
		/// quantity first. With 5 owned and entries (id 7, qty 3) then (id 7, qty 4), the first
		/// needs 0 and the second sees 5−3=2 left and needs 2. A part not in the list gets index
		/// -1, so no earlier entries are charged.
		/// </summary>
		public int MissingQuantity(ItemPartMessage part)
		{
			int owned = BoardStorageManager.Instance.GetNumberInStorage(part.partId);
			int index = _parts.IndexOf(part);
			for (int i = 0; i < index; i++)
			{
				if (_parts[i].partId == part.partId)
				{
					owned -= _parts[i].quantity;
				}
			}
			// owned is floored at zero so the result never exceeds part.quantity when earlier
			// entries take more than is stored.
			return System.Math.Max(0, part.quantity - System.Math.Max(0, owned));
		}

		public bool NeedsParts
		{
			get
			{
				foreach (ItemPartMessage part in _parts)
				{
					if (MissingQuantity(part) > 0)
					{
						return true;
					}
				}
				// Currency counts as needed when any type's merged amount cannot be afforded.
				foreach (KeyValuePair<CurrencyManager.CurrencyType, int> currencyPart in _currencyParts)
				{
					if (!CurrencyManager.Instance.CheckIfUserCanAfford(currencyPart.Value, currencyPart.Key))
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Returns false at the first part whose item is unknown or still locked. Currency parts
		/// are not checked, and an empty list counts as unlocked.
		/// </summary>
		public bool AllPartsUnlocked
		{
			get
			{
				foreach (ItemPartMessage part in _parts)
				{
					ICellBoardItemMessage partItem = CellBoardItemList.Instance.LoadById(part.partId);
					if (partItem == null || !partItem.IsUnlocked)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Sums missing quantity times each item's favor cost. Currency shortfalls are priced
		/// through the item id returned by GetCurrencyItemId, and unknown items cost 0.
		/// </summary>
		public int BuyAllCost
		{
			get
			{
				int cost = 0;
				foreach (ItemPartMessage part in _parts)
				{
					cost += MissingQuantity(part) * FavorCostOfItem(part.partId);
				}
				foreach (KeyValuePair<CurrencyManager.CurrencyType, int> currencyPart in _currencyParts)
				{
					int missing = CurrencyManager.Instance.CurrencyMissing(currencyPart.Value, currencyPart.Key);
					cost += missing * FavorCostOfItem(CellBoardItemList.Instance.GetCurrencyItemId(currencyPart.Key));
				}
				return cost;
			}
		}

		/// <summary>
		/// Lists each missing item id once, with its merged quantity. A positive capacity caps each
		/// entry: 12 missing with capacity 10 sends 10, while capacity 0 or less sends 12.
		/// </summary>
		public BuyAllItemsChangeEventMessage CreateBuyAllItemsChangeEventMessage(int source, int capacity)
		{
			BuyAllItemsChangeEventMessage message = new BuyAllItemsChangeEventMessage(source);
			message.itemIds = new List<int>();
			message.quantities = new List<int>();
			foreach (KeyValuePair<int, int> missing in MissingItems())
			{
				message.itemIds.Add(missing.Key);
				message.quantities.Add(capacity > 0 ? System.Math.Min(missing.Value, capacity) : missing.Value);
			}
			return message;
		}

		/// <summary>
		/// Adds only the shortfall of each entry and each currency type, not the full required
		/// amounts.
		/// </summary>
		public void GrantAll()
		{
			foreach (ItemPartMessage part in _parts)
			{
				int missing = MissingQuantity(part);
				if (missing > 0)
				{
					BoardStorageManager.Instance.StoreBoardItem(part.partId, missing, false);
				}
			}
			foreach (KeyValuePair<CurrencyManager.CurrencyType, int> currencyPart in _currencyParts)
			{
				CurrencyManager.Instance.AddCurrency(CurrencyManager.Instance.CurrencyMissing(currencyPart.Value, currencyPart.Key), currencyPart.Key);
			}
		}

		/// <summary>
		/// All or nothing: when anything is missing it returns false and changes nothing. Otherwise
		/// it removes every entry's full quantity and spends each merged currency amount.
		/// </summary>
		public bool SpendAll()
		{
			if (NeedsParts)
			{
				return false;
			}
			foreach (ItemPartMessage part in _parts)
			{
				BoardStorageManager.Instance.UnstoreItem(part.partId, part.quantity);
			}
			foreach (KeyValuePair<CurrencyManager.CurrencyType, int> currencyPart in _currencyParts)
			{
				CurrencyManager.Instance.SpendCurrency(currencyPart.Value, currencyPart.Key);
			}
			return true;
		}

		/// <summary>
		/// Merges shortfalls by item id, so repeated part entries, and a currency whose item id
		/// matches a part, add together.
		/// </summary>
		private Dictionary<int, int> MissingItems()
		{
			Dictionary<int, int> missingItems = new Dictionary<int, int>();
			foreach (ItemPartMessage part in _parts)
			{
				AddMissing(missingItems, part.partId, MissingQuantity(part));
			}
			foreach (KeyValuePair<CurrencyManager.CurrencyType, int> currencyPart in _currencyParts)
			{
				int currencyItemId = CellBoardItemList.Instance.GetCurrencyItemId(currencyPart.Key);
				AddMissing(missingItems, currencyItemId, CurrencyManager.Instance.CurrencyMissing(currencyPart.Value, currencyPart.Key));
			}
			return missingItems;
		}

		private static void AddMissing(Dictionary<int, int> missingItems, int itemId, int quantity)
		{
			// Skips ids at or below zero and non-positive quantities, so items with nothing
			// missing never reach the message.
			if (itemId <= 0 || quantity <= 0)
			{
				return;
			}
			int current;
			missingItems.TryGetValue(itemId, out current);
			missingItems[itemId] = current + quantity;
		}

		/// <summary>
		/// An unknown id costs 0 and so adds nothing to BuyAllCost.
		/// </summary>
		private static int FavorCostOfItem(int itemId)
		{
			ICellBoardItemMessage item = CellBoardItemList.Instance.LoadById(itemId);
			return item == null ? 0 : item.CellBoardItem.favorCost;
		}
	}
}
