/*
 * Exposes the base CellMessage shared by cell message types.
 */
namespace Belsavel.CellBoard
{
	public interface ICellMessage
	{
		CellMessage BaseCell { get; }
	}
}
