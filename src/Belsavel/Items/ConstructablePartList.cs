using System.Collections.Generic;
using Belsavel.CellBoard;
using Belsavel.Currency;

namespace Belsavel.Items
{
	public class ConstructablePartList
	{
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

		public int MissingQuantity(ItemPartMessage part)
		{
			int owned = BoardStorageManager.Instance.GetNumberInStorage(part.partId);
			return System.Math.Max(0, part.quantity - owned);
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
	}
}
