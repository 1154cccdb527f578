/*
 * Item message that also carries cell-board data, an unlock state and a currency price.
 */
namespace Belsavel.Items
{
	public interface ICellBoardItemMessage : IItemMessage, Belsavel.Currency.ICurrencyPurchasable
	{
		CellBoardItemMessage CellBoardItem { get; }
		bool IsUnlocked { get; }
	}
}
