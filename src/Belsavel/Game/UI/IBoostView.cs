/*
 * A boost view with an index, configured directly with the boosts controller.
 */
namespace Belsavel.Game.UI
{
	public interface IBoostView
	{
		int Index { get; set; }

		void Configure(IBoostsViewController controller);
	}
}
