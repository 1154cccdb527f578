/*
 * Holds the timing and fertilize (pay-to-finish) logic for one building cell. The constructor
 * caches the cell's board record and its catalog item. The cell's startTime field is read as the
 * moment the building matures, and the item's buildMaturity as the build length; the other times
 * are derived from these two. Fertilizing checks affordability, spends favor points, queues a
 * change event and moves the mature time to now.
 */
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Currency;
using Belsavel.Items;
using UnityEngine;

namespace Belsavel.CellBoard
{
	public class CellBuildingModel : ICellBuildingModel
	{
		#region Constructors
		
		public CellBuildingModel(ulong cellId)
		{
			_cellMessage = Singleton<SharedBoard>.Instance.GetCellById(cellId);
			_itemMessage = Singleton<CellBoardItemList>.Instance.LoadById(_cellMessage.BaseCell.itemId);
		}

		#endregion
		
		#region Public Properties

		public ICellMessage CellMessage
		{
			get { return _cellMessage; }
		}

		public ICellBoardItemMessage ItemMessage
		{
			get { return _itemMessage; }
		}
		
		public string BuildingItemName
		{
			get { return ItemMessage.BaseItem.name; }
		}

		public string BuildingItemImageName
		{
			get { return ItemMessage.CellBoardItem.thumbnail; }
		}

		/// <summary>
		/// Example: startTime 1000, buildMaturity 300 and Now 900 give BuildStartTime 700, TimeLeft
		/// 100, TimeElapsed 200 and IsBuilding true.
		/// </summary>
		public long MatureTime
		{
			get { return CellMessage.BaseCell.startTime; }
		}

		public long BuildStartTime
		{
			get { return MatureTime - Maturity; }
		}

		public long TimeLeft
		{
			get { return MatureTime - TimeUtils.Now ; }
		}

		public long Maturity
		{
			get { return ItemMessage.CellBoardItem.buildMaturity; }
		}

		public long TimeElapsed
		{
			get { return TimeUtils.Now - BuildStartTime; }
		}
		
		public virtual int FertilizeCost
		{
			get 
			{ 
				// A base cost of zero or less is returned as is; a positive one is prorated from
				// the build length and the time still left.
				int cost = ItemMessage.CellBoardItem.buildFertilizeCost;
				
				if (cost > 0)
				{
					cost = CurrencyConverterFactory.GetFactory().ProratedFertilizeCost((int)Maturity,
																					  cost, 
																					  (int)TimeLeft,
																					  1);
				}
				
				return cost;
			}
		}

		public virtual bool FertilizeBuilding()
		{
			if (!CanFertilizeBuilding())
			{
				return false;
			}
			
			// Spend favor points
			Singleton<CurrencyManager>.Instance.SpendCurrency(FertilizeCost, CurrencyManager.CurrencyType.FAVORPOINTS);
			
			// The event is queued before startTime moves, so its FertilizeCost is still prorated
			// against the real time left rather than a TimeLeft of zero.
			SendFertilizeChangeEvent();

			// Moving the mature time to now makes TimeLeft zero and IsBuilding false.
			CellMessage.BaseCell.startTime = TimeUtils.Now;
			
			return true;
		}
		
		public bool IsBuilding
		{
			get { return TimeLeft > 0; }
		}
		
		public int FertilizeCurrencyMissing {
			get { return Singleton<CurrencyManager>.Instance.CurrencyMissing(FertilizeCost, CurrencyManager.CurrencyType.FAVORPOINTS); }
		}

		#endregion

		#region Protected Methods
		
		protected virtual bool CanFertilizeBuilding()
		{
			if (!Singleton<CurrencyManager>.Instance.CheckIfUserCanAfford(FertilizeCost, CurrencyManager.CurrencyType.FAVORPOINTS))
			{
				return false;
			}

			return true;
		}
		
		protected void SendFertilizeChangeEvent()
		{
			FertilizeBuildingChangeEventMessage eventMessage = new FertilizeBuildingChangeEventMessage(CellMessage.BaseCell.cellId, FertilizeCost);
			Singleton<ChangeEventController>.Instance.AddChangeEvent(eventMessage);
		}
		
		#endregion

		protected ICellMessage _cellMessage;
		protected ICellBoardItemMessage _itemMessage;
	}
}
