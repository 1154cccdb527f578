/*
 * Answers whether a cell can be upgraded and which item id it upgrades to.
 */
namespace Belsavel.CellBoard
{
	public interface ICellBoardItemUpgradeDataSource
	{
		bool CanUpgrade(Cell cell);
		int UpgradedItemId(Cell cell);
	}
}
