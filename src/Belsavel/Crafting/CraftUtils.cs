/*
 * Static checks and steps for one recipe id: level, affordability, parts in board storage,
 * charging currency and removing parts. Each looks the recipe up through CraftList and returns
 * false for an unknown id. The checks change nothing, while ChargeForCraft and
 * ConsumePartsForCraft spend.
 */
using Belsavel.CellBoard;
using Belsavel.Core;
using Belsavel.Currency;
using Belsavel.Items;

namespace Belsavel.Crafting
{
	public static class CraftUtils
	{
		public static bool IsLevelHighEnoughForCraft(int craftId)
		{
			CraftMessage craft = BaseCraft(craftId);
			if (craft == null) return false;
			return UserInfo.Instance.Level >= craft.minLevel;
		}

		public static bool CanAffordCraft(int craftId)
		{
			CraftMessage craft = BaseCraft(craftId);
			if (craft == null) return false;
			return CurrencyManager.Instance.CheckIfUserCanAfford(craft);
		}

		public static bool HasAllPartsForCraft(int craftId)
		{
			CraftMessage craft = BaseCraft(craftId);
			if (craft == null) return false;
			foreach (ItemPartMessage part in craft.Parts)
			{
				if (!BoardStorageManager.Instance.HasItem(part.partId, part.quantity)) return false;
			}
			return true;
		}

		public static bool ChargeForCraft(int craftId)
		{
			CraftMessage craft = BaseCraft(craftId);
			if (craft == null) return false;
			return CurrencyManager.Instance.SpendCurrency(craft);
		}

		public static bool ConsumePartsForCraft(int craftId)
		{
			CraftMessage craft = BaseCraft(craftId);
			if (craft == null) return false;
			bool consumedAll = true;
			foreach (ItemPartMessage part in craft.Parts)
			{
				// The non-short-circuit &= calls UnstoreItem for every part even after one fails,
				// and the result is false if any call returned false.
				consumedAll &= BoardStorageManager.Instance.UnstoreItem(part.partId, part.quantity);
			}
			return consumedAll;
		}

		private static CraftMessage BaseCraft(int craftId)
		{
			ICraftMessage craftMessage = CraftList.Instance.LoadById(craftId);
			return craftMessage == null ? null : craftMessage.BaseCraft;
		}
	}
}
