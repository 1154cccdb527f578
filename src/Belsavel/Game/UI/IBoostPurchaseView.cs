/*
 * A boost purchase view with an index, configured from a BoostViewConfig, that can start its own
 * update coroutine.
 */
namespace Belsavel.Game.UI
{
	public interface IBoostPurchaseView
	{
		int Index { get; set; }

		void Configure(BoostViewConfig config);

		void StartUpdateCoroutine();
	}
}
