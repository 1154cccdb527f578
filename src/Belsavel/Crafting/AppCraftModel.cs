/*
 * Craft model that treats a craft as unlocked when it exists and the user has unlocked its key.
 */
using Belsavel.Core;

namespace Belsavel.Crafting
{
	public class AppCraftModel : CraftModel
	{
		public AppCraftModel(ulong cellId) : base(cellId)
		{
		}

		protected override bool IsCraftUnlocked(int craftId)
		{
			ICraftMessage craft = CraftList.Instance.LoadById(craftId);
			// An unknown craft id counts as locked.
			return craft != null && UserInfo.Instance.HasUnlockedItem(craft.BaseCraft.CraftKey);
		}
	}
}
