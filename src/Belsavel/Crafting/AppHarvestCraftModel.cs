/*
 * Harvest model whose product-storing step does nothing.
 */
namespace Belsavel.Crafting
{
	public class AppHarvestCraftModel : HarvestCraftModel
	{
		public AppHarvestCraftModel(ulong cellId) : base(cellId)
		{
		}

		protected override void StoreProductIfNecessary()
		{
		}
	}
}
