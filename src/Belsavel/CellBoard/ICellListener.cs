/*
 * Receives a cell's move before and after it happens, with both transforms, and handles add,
 * store, sell and remove; the first three report success.
 */
using Belsavel.Core;

namespace Belsavel.CellBoard
{
	public interface ICellListener
	{
		void CellWillMoveToPosition(Cell cell, TransformData fromTransform, TransformData toTransform);
		void CellDidMoveToPosition(Cell cell, TransformData fromTransform, TransformData toTransform);

		bool AddCell(Cell cell);
		bool StoreCell(Cell cell);
		bool SellCell(Cell cell);
		void RemoveCell(Cell cell);
	}
}
