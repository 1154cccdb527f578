/*
 * A collect model tied at construction to the board's cell message for one id. CollectCraft stops
 * with false when the virtual CanCollectCraft refuses; CanCollectCraft returns true here.
 */
using System;

using Belsavel.CellBoard;

using ChangeEvents = Belsavel.Core.ChangeEvents;


namespace Belsavel.Crafting {

	public class CollectCraftModel : ICollectCraftModel {

		public delegate void CellCollectCallback(ulong cellId, int craftId);
		/// <summary>
		/// Starts as an empty delegate so it can be raised with no subscribers.
		/// </summary>
		public static CellCollectCallback OnCellCollected = delegate{};


		private ICellMessage _cellMessage;
		protected ICraftMessage _craftMessage;

		public CollectCraftModel(ulong cellId) {
			_cellMessage = SharedBoard.Instance.GetCellById(cellId);
		}
		
		protected ulong CellId {
			get { return _cellMessage.BaseCell.cellId; }
		}

		public virtual bool CanCollectCraft() {
			return true;
		}

		public virtual bool CollectCraft() {
			if(!CanCollectCraft()) return false;
			OnCellCollected(0, 0);
			throw new NotImplementedException();
		}
	}
}
