/*
 * Collect step for a crafting cell: checks a finished product exists and fits in board storage,
 * then stores it and empties the cell.
 */
using Belsavel.CellBoard;
using Belsavel.Core.ChangeEvents;

namespace Belsavel.Crafting
{
	public class AppCollectCraftModel : CollectCraftModel
	{
		private ICellMessage _cell;

		public AppCollectCraftModel(ulong cellId) : base(cellId)
		{
			// The cell is looked up once at construction and reused by every later call.
			_cell = SharedBoard.Instance.GetCellById(cellId);
		}

		public override bool CanCollectCraft()
		{
			int productItemId = _cell.BaseCell.secondaryItemId;
			// A product id of zero or below means nothing to collect; storage must also have room
			// for one unit.
			return productItemId > 0 && BoardStorageManager.Instance.CanStoreBoardItem(productItemId, 1);
		}

		public override bool CollectCraft()
		{
			if (!CanCollectCraft())
			{
				return false;
			}
			int productItemId = _cell.BaseCell.secondaryItemId;
			// The change event is queued before storage and the cell change, and secondaryItemId
			// is cleared so a second collect finds nothing.
			ChangeEventController.Instance.AddChangeEvent(new TapOnCellChangeEventMessage(CellId));
			BoardStorageManager.Instance.StoreBoardItem(productItemId, 1);
			_cell.BaseCell.secondaryItemId = 0;
			OnCellCollected(CellId, _cell.BaseCell.craftId);
			return true;
		}
	}
}
