/*
 * Contract for checking whether a craft can be harvested and harvesting it.
 */
namespace Belsavel.Crafting
{
	public interface IHarvestCraftModel
	{
		bool CanHarvestCraft();
		bool HarvestCraft();
	}
}
