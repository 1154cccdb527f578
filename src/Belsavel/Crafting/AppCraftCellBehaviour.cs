/*
 * Craft cell behaviour that supplies the app-specific craft, harvest and collect models for a cell
 * id.
 */
namespace Belsavel.Crafting
{
	public class AppCraftCellBehaviour : CraftCellBehaviour
	{
		protected override ICraftModel LoadCraftModel(ulong cellId)
		{
			return new AppCraftModel(cellId);
		}

		protected override IHarvestCraftModel LoadHarvestCraftModel(ulong cellId)
		{
			return new AppHarvestCraftModel(cellId);
		}

		protected override ICollectCraftModel LoadCollectCraftModel(ulong cellId)
		{
			return new AppCollectCraftModel(cellId);
		}
	}
}
