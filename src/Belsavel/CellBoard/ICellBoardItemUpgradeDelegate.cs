/*
 * Receives notice before and after a cell's item is upgraded.
 */
namespace Belsavel.CellBoard
{
	public interface ICellBoardItemUpgradeDelegate
	{
		void CellItemWillUpgrade(Cell cell);
		void CellItemUpgraded(Cell cell);
	}
}
