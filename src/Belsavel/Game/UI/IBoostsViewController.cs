/*
 * The calls a boost view makes back into its controller: boost lookup and owned amount by index,
 * the current selection, selecting, buying boosts in game or before a game, and opening the
 * currency store.
 */
namespace Belsavel.Game.UI
{
	public interface IBoostsViewController
	{
		IBoost GetBoost(int index);

		int GetBoostAmountForBoost(int index);

		int GetCurrentlySelectedBoostIndex();

		void BoostSelected(int index);

		void PurchaseBoost(int index, int quantity);

		void PurchasePreGameBoost(int index, int quantity);

		void ShowCurrencyStore();
	}
}
