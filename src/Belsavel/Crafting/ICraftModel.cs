/*
 * Contract for a crafting slot: start, speed up and read timings.
 */
namespace Belsavel.Crafting
{
	public interface ICraftModel
	{
		bool StartCraft(int craftId);
		bool Fertilize();
		int FertilizeCost { get; }
		int CraftMaturity { get; }
		int CraftTimeElapsed { get; }
		int CraftTimeRemaining { get; }
	}
}
