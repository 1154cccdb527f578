/*
 * Drives the build animation and completion of a cell that constructs over time. Awake gets the
 * cell and its building model, gives the Animator a private copy of the controller, and waits for
 * the cell's item to load. That one-shot callback either keeps the timer flag off or finalizes the
 * cell, then raises the load-done flag. Queries pass straight through to the model, and a
 * successful fertilize forces the finished state.
 */
using System;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.CellBoard;
using Belsavel.Currency;
using Belsavel.InputHandling;
using Belsavel.Items;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Belsavel.CellBoard
{
	/// <summary>
	/// A typed component for cell buildings. Cell buildings are Cells which have building information (maturity and start date).
	/// </summary>
	[RequireComponent(typeof(Cell))]
	[RequireComponent(typeof(TappableObject))]
	public class CellBuildingBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Starts as an empty lambda, so it can be invoked with no subscribers.
		/// </summary>
		public Action OnSelected = () => {};

		protected Cell _cell;
		protected ICellBuildingModel _cellBuildingModel;

		[SerializeField]
		protected Animator _animator;

		void Awake()
		{
			_cell = gameObject.GetRequiredComponent<Cell>();
			// Subscribed before the model and animator are set up; the handler removes itself
			// after its first run.
			_cell.item.CellItemLoaded += OnCellItemLoaded;
			
			ulong cellId = _cell.CellId;
			
			_cellBuildingModel = LoadBuildingModel(cellId);
			
			// Whatever Animator was assigned in the inspector is replaced by the one on this
			// GameObject, added if missing.
			_animator = gameObject.GetOrAddComponent<Animator>();
			
			// Instantiate a copy of the master state machine so that we don't edit the build in state machine
			_animator.runtimeAnimatorController = Object.Instantiate(Resources.Load<RuntimeAnimatorController>(AnimatorControllerName)) as RuntimeAnimatorController;
			
			// The behaviours exist only after the controller is assigned, so this lookup must
			// follow the instantiation above.
			CellBuildingStateMachineBehaviour[] statemachines = _animator.GetBehaviours<CellBuildingStateMachineBehaviour>();
			
			foreach (CellBuildingStateMachineBehaviour behaviour in statemachines)
			{
				behaviour.BuildingBehaviour = this;
			}
		}

		void OnDestroy()
		{
			if (_animator != null)
			{
				Destroy(_animator);
			}
		}

		#region Cell Information 
		
		public ICellBuildingModel CellBuildingModel
		{
			get { return _cellBuildingModel; }
		}
		
		public string BuildingItemName
		{
			get { return CellBuildingModel.BuildingItemName; }
		}

		public string BuildingItemImageName
		{
			get { return CellBuildingModel.BuildingItemImageName; }
		}

		public long MatureTime {
			get { return CellBuildingModel.MatureTime; }
		}

		public long BuildStartTime {
			get { return CellBuildingModel.BuildStartTime; }
		}
		
		public long TimeLeft {
			get { return CellBuildingModel.TimeLeft; }
		}
		
		public long Maturity {
			get { return CellBuildingModel.Maturity; }
		}
		
		public long TimeElapsed
		{
			get { return CellBuildingModel.TimeElapsed; }
		}

		public int FertilizeCost
		{
			get { return CellBuildingModel.FertilizeCost; }
		}
		
		/// <summary>
		/// Returns false and leaves the animator alone when the model refuses, such as when the
		/// player cannot afford the cost.
		/// </summary>
		public bool FertilizeBuilding()
		{
			if (!CellBuildingModel.FertilizeBuilding())
			{
				// Not allowed
				return false;
			}
			
			FinishBuildingTimer();
			
			return true;
		}
		
		public int FertilizeCurrencyMissing {
			get { return CellBuildingModel.FertilizeCurrencyMissing; }
		}

		#endregion
		
		#region Unique Building Behavior

		// Game code can override to perform extra action when building has been sped up
		public virtual void FinishBuildingTimer()
		{
			SetupFinishBuildingState();
			FinalizeBuilding();
		}

		#endregion		
		
		/// <summary>
		/// Called from Awake, so an override runs before the animator is set up and may return a
		/// derived model.
		/// </summary>
		protected virtual CellBuildingModel LoadBuildingModel(ulong cellId)
		{
			return new CellBuildingModel(cellId);
		}
		
		protected virtual string AnimatorControllerName {
			get { return "CellBuildingStateMachine"; }
		}
		
		protected virtual void SetupBuildingState()
		{
			_animator.SetBool("BuildingTimerFinished",false);
		}
		
		protected virtual void SetupFinishBuildingState()
		{
			_animator.SetBool("BuildingTimerFinished", true);
		}
		
		protected void FinalizeBuilding()
		{
			_cell.RefreshCellItem(false);
			_cell.FinalizeBuilding();
		}

		private void CleanupStateMachine()
		{
			gameObject.RemoveComponent<Animator>();
		}
		
		public int ItemId
		{
			get { return _cell.ItemId; }
		}

		private void OnObjectTapEnded(TappableObject tappableObject)
		{
			OnSelected();
		}		
		
		private void OnCellItemLoaded ()
		{
			// Unsubscribing first makes this run once, so a later item reload does not repeat the
			// setup.
			_cell.item.CellItemLoaded -= OnCellItemLoaded;
			
			if (this.CellBuildingModel.IsBuilding)
			{
				SetupBuildingState();
			}
			else
			{
				FinalizeBuilding();
			}
			
			// Set after the timer flag or finalization, so the animator sees the building state
			// before the load-done signal.
			_animator.SetBool("BuildingLoadDone", true);
		}
	}
}
