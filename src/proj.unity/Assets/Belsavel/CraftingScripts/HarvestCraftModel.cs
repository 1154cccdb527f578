/*
 * Turns a craft on one board cell into its product. HarvestCraft checks that the craft is listed
 * and that the cell is ready, running and holds no product, and sets error code -1 when refused.
 * Otherwise it queues a harvest change event, raises CellHarvested and a HarvestCraftEvent, clears
 * the craft fields and stores the product id in secondaryItemId.
 */
using System;

using Belsavel.CellBoard;
using Belsavel.Items;
using Belsavel.ErrorHandling;
using Belsavel.Events;

using ChangeEvents = Belsavel.Core.ChangeEvents;


namespace Belsavel.Crafting {

	public class HarvestCraftModel : IErrorTracker, IHarvestCraftModel {

		public delegate void CellHarvestCallback(ulong cellId, int craftId, int productItemId);
		/// <summary>
		/// Raised before the cell is cleared, so CraftId still holds the harvested craft while its
		/// handlers run.
		/// </summary>
		public static CellHarvestCallback CellHarvested = delegate{};


		protected ICellMessage _cellMessage;
		protected int _errorCode;

		public HarvestCraftModel(ulong cellId) {
			_cellMessage = SharedBoard.Instance.GetCellById(cellId);
		}

		protected int CraftId {
			get {return _cellMessage.BaseCell.craftId;}
		}

		protected ulong CellId {
			get {return _cellMessage.BaseCell.cellId;}
		}

		public virtual bool CanHarvestCraft() {
			if(!CraftList.Instance.ContainsKey(CraftId)) return false;
			if(!CanCellHarvestCraft()) return false;
			return true;
		}

		protected virtual bool CanCellHarvestCraft() {
			if(!_cellMessage.BaseCell.IsReady()) return false;
			if(_cellMessage.BaseCell.craftId			<= 0	)	return false;
			if(_cellMessage.BaseCell.secondaryItemId	> 0		)	return false;
			if(_cellMessage.BaseCell.startTime <= 0) return false;
			return true;
		}

		public virtual bool HarvestCraft() {
			if(!CanHarvestCraft()) {
				_errorCode = -1;
				return false;
			}
			ICraftMessage craftMessage = CraftList.Instance[CraftId];
			int productItemId = craftMessage.BaseCraft.product.itemId;

			//everything done - send change event to make server side modif
			var ev = new ChangeEvents.HarvestCraftChangeEventMessage(CellId, productItemId);
			ChangeEvents.ChangeEventController.Instance.AddChangeEvent(ev);
			
			// CraftId is read here and in the broadcast below, before it is reset to 0.
			CellHarvested(CellId, CraftId, productItemId);
			
			EventManager.BroadcastEvent(new HarvestCraftEvent(CraftId));

			//Modify the Cell to remove Crafting Component
			//and make Merge Item available for harvest
			_cellMessage.BaseCell.craftId = 0;
			_cellMessage.BaseCell.startTime = 0;			
			_cellMessage.BaseCell.secondaryItemId = productItemId;
			_cellMessage.BaseCell.IsFertilized = false;

			StoreProductIfNecessary();
			return true;
		}

		public virtual int ErrorCode() {
			return _errorCode;
		}
		
		protected virtual void StoreProductIfNecessary() {	
			int cellBoardItemId = _cellMessage.BaseCell.secondaryItemId;
				
			ICellBoardItemMessage message = CellBoardItemList.Instance.LoadById(cellBoardItemId);
			// An item id that is not found, or an on-board item, stays in secondaryItemId.
			if(message == null) return;
			if(message.CellBoardItem.IsOnBoardItem) return;
			
			//Store the product somewhere so that they can be moved on the cellboard later when they want
			_cellMessage.BaseCell.secondaryItemId = 0;
			throw new NotImplementedException("Missing Storing the item and sending a change event.");
		}
	}
}
