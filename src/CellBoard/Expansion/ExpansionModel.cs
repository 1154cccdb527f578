/*
 * Joins one static expansion definition with the player's own progress on it, which the datasource
 * supplies once at construction and which may be null. Timing values are worked out from the
 * stored mature time and the definition's maturity. Fertilizing checks the state and the player's
 * currency, records a change event, spends the cost and then marks the user expansion as
 * fertilized.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Items;
using Belsavel.Currency;
using Belsavel.CellBoard;
using Belsavel.Expansion;
using Belsavel.CellBoard.ChangeEvents;



namespace Belsavel.Expansion
{
	/**
	 * Model for a single expansion + UserExpansion.
	 */
	public class ExpansionModel
	{
		public CellBoard.UserExpansionMessage UserExpansion{ get {return _userExpansion;}}

		protected CellBoard.UserExpansionMessage 	_userExpansion = null;
		protected CellBoard.IExpansionMessage			_expansionMessage;
		protected IExpansionFeatureDatasource	_datasource;

		public ExpansionModel(
			IExpansionMessage 				expansionMessage,
			IExpansionFeatureDatasource 	datasource
		) {
			_expansionMessage 	= expansionMessage;
			_datasource 		= datasource;
			// Read only here; a user expansion that appears later is not seen by this instance.
			_userExpansion 		= datasource.UserExpansion(expansionMessage.BaseExpansion.expansionId);
		}

		public virtual void CleanUp ()
		{
		}


		public ExpansionMessage ExpansionMessage        { get { return _expansionMessage.BaseExpansion; } }
		public int              ExpansionId             { get { return _expansionMessage.BaseExpansion.expansionId; } }

		public long MatureTime
		{
			get
			{
				// With no user expansion, the mature time is treated as never reached.
				return _userExpansion != null ? _userExpansion.matureTime : long.MaxValue;
			}
		}

		public long ExpansionStartTime
		{
			get
			{
				// Example: matureTime 1000 and maturity 300 give a start of 700; at Now 800
				// TimeElapsed is 100 and TimeLeft is 200.
				return MatureTime - Maturity;
			}
		}

		public long TimeLeft
		{
			get
			{
				return MatureTime - TimeUtils.Now;
			}
		}

		public long Maturity
		{
			get
			{
				return _expansionMessage.BaseExpansion.maturity;
			}
		}

		public long TimeElapsed
		{
			get
			{
				return TimeUtils.Now - ExpansionStartTime;
			}
		}

		public virtual int FertilizeCost
		{
			get
			{
				var fertilizeCost = _expansionMessage.BaseExpansion.fertilizeCost;
				// The cost is prorated only when the base cost is positive; a zero or negative
				// base cost is returned unchanged.
				if(fertilizeCost > 0)
					fertilizeCost = CurrencyConverterFactory.GetFactory().ProratedFertilizeCost((int)Maturity, fertilizeCost, (int)TimeLeft);
				return fertilizeCost;
			}
		}

		public bool ExpansionUnlocked
		{
			get
			{
				var ExpansionUnlocked = Singleton<UserInfo>.Instance.HasUnlockedItem(_expansionMessage.BaseExpansion.ExpansionKey);
				var UserExpansionStarted = _userExpansion != null;
				
				// Both are needed: the item must be unlocked for the user and a user expansion
				// must already exist.
				return ExpansionUnlocked && UserExpansionStarted;
			}
		}

		public bool IsExpansionTimerFinished
		{
			get
			{
				return _userExpansion != null && _userExpansion.IsMature;
			}
		}

		public int NumUserExpansions
		{
			get { return _datasource.NumUserExpansions(); }
		}		

		public int ItemId { get { return _expansionMessage.BaseExpansion.expansionId; } }

		public virtual bool CanStartUserExpansion()
		{
			// Only one user expansion per model; once one exists this returns false.
			if(_userExpansion != null)
				return false;
			else
				return true;
		}

		public virtual void StartUserExpansion()
		{

		}

		protected virtual void SetupNewUserExpansion(UserExpansionMessage newUserExpansion)
		{
		}

		public int FertilizeCurrencyMissing
		{
			get { return CurrencyManager.Instance.CurrencyMissing(FertilizeCost); }
		}

		protected virtual bool CanFertilizeExpansion()
		{

			if(_userExpansion == null || !_userExpansion.CanFertilize)
				return false;

			// A cost of zero or less counts as not fertilizable, which also covers the case where
			// proration reduces it to nothing.
			if(FertilizeCost <= 0)
				return false;

			if(!CurrencyManager.Instance.CheckIfUserCanAfford(FertilizeCost))
				return false;

			return true;
		}

		protected void SendFertilizeExpansionChangeEventMessage ()
		{
			FertilizeExpansionChangeEventMessage msg = new FertilizeExpansionChangeEventMessage(ExpansionId, FertilizeCost);
			ChangeEventController.Instance.AddChangeEvent (msg);
		}

		public virtual bool FertilizeExpansion()
		{
			if(!CanFertilizeExpansion())
				return false;
			// The event and the spend both read FertilizeCost before Fertilize runs, so they use
			// the state from before fertilizing.
			SendFertilizeExpansionChangeEventMessage ();
			CurrencyManager.Instance.SpendCurrency(FertilizeCost);
			_userExpansion.Fertilize();

			return true;
		}
	}
}
