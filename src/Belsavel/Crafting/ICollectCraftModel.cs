/*
 * Contract for checking whether a craft can be collected and collecting it.
 */
namespace Belsavel.Crafting
{
	public interface ICollectCraftModel
	{
		bool CanCollectCraft();
		bool CollectCraft();
	}
}
