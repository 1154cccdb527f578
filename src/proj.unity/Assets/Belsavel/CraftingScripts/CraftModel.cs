/*
 * Holds the rules and side effects for starting and fertilizing a craft on one board cell, using
 * the cell message fetched by id at construction. StartCraft runs the CanStartCraft checks, then
 * takes resources, queues a server change event and stamps the cell before broadcasting events.
 * Fertilize checks eligibility and cost, queues its event, spends favor points and marks the cell.
 * The timing properties derive elapsed and remaining seconds from the cell's start time,
 * TimeUtils.Now and the craft's maturity. Most steps are virtual so subclasses can change them.
 */
using System;
using Belsavel.CellBoard;
using Belsavel.Items;
using Belsavel.Core;
using Belsavel.Currency;
using Belsavel.Events;
using Belsavel.InputHandling;
using ChangeEvents = Belsavel.Core.ChangeEvents;

namespace Belsavel.Crafting {

	public class CraftModel : ICraftModel {

		public delegate void CellCraftStartCallback(ulong cellId, int craftId);
		/// <summary>
		/// Starts as an empty delegate so StartCraft can raise it with no subscribers.
		/// </summary>
		public static CellCraftStartCallback OnCellCraftStarted = delegate{};


		protected ICellMessage _cellMessage;
		protected ICraftMessage _craftMessage;

		public CraftModel(ulong cellId) {
			_cellMessage = SharedBoard.Instance.GetCellById(cellId);
		}

		protected ulong CellId {
			get {return _cellMessage.BaseCell.cellId;}
		}
		
		/// <summary>
		/// A craft passes only if it is listed, the cell is free, its parts are held, it is
		/// affordable, and either the level is high enough or IsCraftUnlocked allows it;
		/// IsCraftUnlocked returns true here.
		/// </summary>
		protected virtual bool CanStartCraft(int craftId) {
			CraftList craftList = CraftList.Instance;
			if(!craftList.ContainsKey(craftId)) return false;
			if(!CanCellStartCraft(craftId)) return false;
			if(!HasAllPartsForCraft(craftId)) return false;
			if(!CraftUtils.IsLevelHighEnoughForCraft(craftId) && !IsCraftUnlocked(craftId)) return false;
			if(!CraftUtils.CanAffordCraft(craftId)) return false;
			return true;
		}

		protected virtual bool CanCellStartCraft(int craftId) {
			if(!_cellMessage.BaseCell.IsReady()) return false;
			//CraftId. If a craft is already in progress then no new craft is permitted.
			if( _cellMessage.BaseCell.craftId > 0 ) return false;
			//SecondaryItemId. id of item from previous craft. We need to harvested to clear it before
			//starting a new one
			if( _cellMessage.BaseCell.secondaryItemId > 0 ) return false;
			return true;
		}

		protected virtual bool HasAllPartsForCraft(int craftId) {
			return CraftUtils.HasAllPartsForCraft(craftId);
		}

		protected virtual bool IsCraftUnlocked(int craftId) {
			return true;
		}
		
		public virtual bool StartCraft(int craftId){
			if(!CanStartCraft(craftId)) return false;

			//After using resources, we can send the event to the change event manager.
			ChargeForCraft(craftId);
			ConsumePartsForCraft(craftId);
			SendChangeEventForCraft(craftId, CellId);
			TrackQuestForCraft(craftId, CellId);
			
			// This start time, skew included, is the base that CraftTimeElapsed counts from.
			_cellMessage.BaseCell.startTime = TimeUtils.Now;
			_cellMessage.BaseCell.craftId = craftId;
			//really boring workaround for set-little-get-much thing we're doing
			_craftMessage = null;
			
			// The second event carries the cell's itemId, not the craft id.
			EventManager.BroadcastEvent(new StartCraftEvent(craftId));
			EventManager.BroadcastEvent(new StartCraftWithItemIdEvent(_cellMessage.BaseCell.itemId));

			OnCellCraftStarted(_cellMessage.BaseCell.cellId, craftId);
			return true;
		}

		protected virtual void ChargeForCraft(int craftId) {
			CraftUtils.ChargeForCraft(craftId);
		}

		protected virtual void ConsumePartsForCraft(int craftId) {
			CraftUtils.ConsumePartsForCraft(craftId);
		}

		protected virtual void SendChangeEventForCraft(int craftId, ulong cellId) {
			var ev = new ChangeEvents.StartCraftChangeEventMessage(craftId, cellId);
			ChangeEvents.ChangeEventController.Instance.AddChangeEvent(ev);
		}

		/// <summary>
		/// StartCraft calls this after queuing the change event; it is empty here, so any tracking
		/// comes from an override.
		/// </summary>
		protected virtual void TrackQuestForCraft(int craftId, ulong cellId) {
		}
		
		public virtual bool Fertilize() {
			// CanFertilize has already confirmed the player can afford FertilizeCost, and the
			// change event is queued before the spend and the flag.
			if(!CanFertilize()) return false;
			SendFertilizeChangeEvent();
			CurrencyManager.Instance.SpendCurrency(FertilizeCost, CurrencyManager.CurrencyType.FAVORPOINTS);
			_cellMessage.BaseCell.IsFertilized = true;
			return true;
		}

		protected bool CanFertilize() {
			if(!CanCellBeFertilized()) return false;
			if(!CurrencyManager.Instance.CheckIfUserCanAfford(FertilizeCost, CurrencyManager.CurrencyType.FAVORPOINTS)) return false;
			return true;
		}

		/// <summary>
		/// Requires a ready cell with a started craft and no pending product. An already fertilized
		/// craft is refused only while it has time left and a positive cost, so it can be
		/// fertilized again once matured or when free.
		/// </summary>
		protected virtual bool CanCellBeFertilized() {
			if(!_cellMessage.BaseCell.IsReady()) return false;
			if(_cellMessage.BaseCell.craftId <= 0) return false;
			if(_cellMessage.BaseCell.startTime <= 0) return false;
			if(_cellMessage.BaseCell.secondaryItemId > 0) return false;
			
			CraftList craftList = CraftList.Instance;
			if(!craftList.ContainsKey(_cellMessage.BaseCell.craftId)) return false;
			ICraftMessage craftMessage = craftList[_cellMessage.BaseCell.craftId];
			if(_cellMessage.BaseCell.IsFertilized == true && craftMessage.BaseCraft.fertilizeCost > 0 && CraftTimeRemaining > 0) return false;
			
			return true;
		}

		protected virtual void SendFertilizeChangeEvent() {
			var fertilizeEvent = new ChangeEvents.FertilizeCraftChangeEventMessage(_cellMessage.BaseCell.cellId);
			ChangeEvents.ChangeEventController.Instance.AddChangeEvent(fertilizeEvent);
		}

		protected ICraftMessage CraftMessage {
			get {
				// Loads lazily from the cell's current craftId and caches the result; StartCraft
				// clears the cache when the id changes. A null result is loaded again on each
				// read.
				if(_craftMessage == null) {
					_craftMessage = CraftList.Instance.LoadById(_cellMessage.BaseCell.craftId);
				}
				return _craftMessage;
			}
		}

		public virtual int FertilizeCost {
			get {
				if(CraftMessage == null) return 0;
				return CraftMessage.BaseCraft.fertilizeCost;
			}
		}

		public virtual int CraftMaturity {
			get {
				if(CraftMessage == null) return 0;
				return CraftMessage.BaseCraft.Maturity;
			}
		}		
		
		public int CraftTimeElapsed {
			get {
				// A start time of 0 means no craft and gives 0; otherwise, with Now at 1000 and a
				// start of 400, this gives 600 seconds.
				if(_cellMessage.BaseCell.startTime == 0) return 0;
				return (int)(TimeUtils.Now - _cellMessage.BaseCell.startTime);
			}
		}
		
		public int CraftTimeRemaining {
			get {
				// Clamped at 0, so a maturity of 300 with 600 elapsed gives 0 rather than -300.
				return Math.Max (0, CraftMaturity - CraftTimeElapsed);
			}
		}
	}
}
