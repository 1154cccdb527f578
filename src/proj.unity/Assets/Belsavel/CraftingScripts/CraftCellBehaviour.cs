/*
 * Drives a board cell's crafting lifecycle through an Animator state machine. On Awake it builds
 * the craft, harvest and collect models through virtual factories and installs a copy of the
 * controller loaded from Resources. It then hands itself to each CraftStateMachineBehaviour and
 * seeds the animator parameters from the cell. The public actions ask a model first and change the
 * parameters only when it succeeds, so the animator follows the model. The Is queries compare the
 * layer 0 state with fixed hashes, and OnDestroy removes the Animator.
 */
using UnityEngine;
using System;
using Belsavel.CellBoard;
using Belsavel.Core;
using Belsavel.Currency;
using ChangeEvents = Belsavel.Core.ChangeEvents;
using Belsavel.InputHandling;
using Belsavel.Items;
using Belsavel.Quests;
using Belsavel.CellBoard.Tiki;
using Belsavel.Events;

namespace Belsavel.Crafting {
	/// <summary>
	/// HandleOnAwake reads the cell id from the Cell component.
	/// </summary>
	[RequireComponent(typeof(Cell))]
	[RequireComponent(typeof(TappableObject))]
	[ShouldAttachWhileBuilding(false)]
	public class CraftCellBehaviour : MonoBehaviour {
		protected const int kCraftStateLayer = 0;
		
		/// <summary>
		/// Starts as an empty delegate; OnObjectTapEnded raises it.
		/// </summary>
		public Action OnSelected = delegate { };

		public Cell Cell {get; protected set;}
		protected ICellMessage CellMessage {get; set;}		// This should not be typed to anything specific. It's only used to store some stuff
		protected ICraftModel CraftModel {get; set;}
		protected IHarvestCraftModel HarvestModel {get; set;}
		protected ICollectCraftModel CollectModel {get; set;}
		
		/// <summary>
		/// Full-path hashes compared with fullPathHash on layer 0; states named differently in the
		/// controller never match them.
		/// </summary>
		protected static int kIdleState = Animator.StringToHash("Base Layer.Idle");
		protected static int kCraftingState = Animator.StringToHash("Base Layer.Crafting");
		protected static int kReadyToCollectHarvestState = Animator.StringToHash("Base Layer.ReadyToHarvest");
		protected static int kReadyToCollectState = Animator.StringToHash("Base Layer.ReadyToCollect");

		protected Animator _animator;
		
		void Awake() {
			HandleOnAwake();
		}
		
		void OnDestroy() {
			HandleOnDestroy();
		}

		protected virtual string AnimatorControllerName {
			get {return "CraftStateMachine";}
		}

		/// <summary>
		/// The cell id must come before the models, and SetupStateMachine reads CellMessage and
		/// SecondaryItemId, so it runs last.
		/// </summary>
		protected virtual void HandleOnAwake() {
			Cell = gameObject.GetRequiredComponent<Cell>();
			ulong cellId = Cell.CellId;
			CellMessage = SharedBoard.Instance.GetCellById(cellId);
			
			CraftModel = LoadCraftModel(cellId);
			HarvestModel = LoadHarvestCraftModel(cellId);
			CollectModel = LoadCollectCraftModel(cellId);
			
			SetupStateMachine();
		}

		protected virtual void HandleOnDestroy() {
			CleanupStateMachine();
		}

		/// <summary>
		/// Subclasses override these factories to supply other model types.
		/// </summary>
		protected virtual ICraftModel LoadCraftModel(ulong cellId) {
			return new CraftModel(cellId);
		}

		protected virtual IHarvestCraftModel LoadHarvestCraftModel(ulong cellId) {
			return new HarvestCraftModel(cellId);
		}

		protected virtual ICollectCraftModel LoadCollectCraftModel(ulong cellId) {
			return new CollectCraftModel(cellId);
		}
		
		protected virtual void SetupStateMachine() {
			_animator = gameObject.GetOrAddComponent<Animator>();
			
			//Create a duplicate state machine controller
			_animator.runtimeAnimatorController = Instantiate(Resources.Load<RuntimeAnimatorController>(AnimatorControllerName)) as RuntimeAnimatorController;
			
			// Each behaviour gets this component so its state can read the craft timers, as
			// CraftCraftingState does.
			CraftStateMachineBehaviour[] craftStateBehaviours = _animator.GetBehaviours<CraftStateMachineBehaviour>();
			
			foreach(CraftStateMachineBehaviour craftStateMachineBehaviour in  craftStateBehaviours) {
				craftStateMachineBehaviour.CraftCellBehaviour = this;
			}
			
			// Seeding from the cell's stored craft id, product id and fertilized flag brings the
			// machine's parameters in line with the cell's saved state.
			_animator.SetInteger("CraftId", CellMessage.BaseCell.craftId);
			_animator.SetInteger("SecondaryItemId", SecondaryItemId);
			_animator.SetBool("CraftMaturityReached", CellMessage.BaseCell.IsFertilized);
		}

		private void CleanupStateMachine() {
			gameObject.RemoveComponent<Animator>();
		}

		private void OnObjectTapEnded(TappableObject tappableObject) {
			OnSelected();
		}

		public bool IsCurrentState(int stateHash) {
			// Returns false until SetupStateMachine has created the animator.
			if(_animator == null) return false;
			return _animator.GetCurrentAnimatorStateInfo(kCraftStateLayer).fullPathHash == stateHash;
		}

		public bool IsIdle() {return IsCurrentState(kIdleState);}
		
		public bool IsCrafting() {return IsCurrentState(kCraftingState);}
		
		public bool IsReadyToCollect() {return IsCurrentState(kReadyToCollectState);}
		
		public bool IsReadyToHarvest() {return IsCurrentState(kReadyToCollectHarvestState);}
		
		public virtual bool StartCraft(int craftId) {
			// The animator's CraftId changes only after the model has accepted the craft and taken
			// its cost.
			if(Cell == null) return false;
			if(!CraftModel.StartCraft(craftId)) return false;
			_animator.SetInteger("CraftId", craftId);
			return true;
		}
		
		public virtual bool Fertilize() {
			if(!CraftModel.Fertilize()) return false;
			_animator.SetBool("CraftMaturityReached", true);
			return true;
		}
		
		public long CraftTimeRemaining {
			get {return CraftModel.CraftTimeRemaining;}
		}

		public long CraftTimeElapsed {
			get {return CraftModel.CraftTimeElapsed;}
		}

		public long CraftMaturity {
			get { return CraftModel.CraftMaturity; }
		}
		
		public int FertilizeCost {
			get { return CraftModel.FertilizeCost; }
		}

		public int SecondaryItemId {
			get {
				// Returns 0 when there is no cell message; CollectCraft writes the same 0 for no
				// product.
				if(CellMessage == null) {
					return 0;
				}
				return CellMessage.BaseCell.secondaryItemId;
			}
		}

		public virtual bool HarvestCraft() {
			// On success the harvest model has moved the product into secondaryItemId and cleared
			// craftId, so the animator takes the new product id and CraftId 0.
			if(!HarvestModel.HarvestCraft()) return false;
			_animator.SetInteger("SecondaryItemId", SecondaryItemId);
			_animator.SetInteger("CraftId", 0);
			return true;
		}
		
		public virtual bool CollectCraft() {
			// The product and maturity parameters are cleared only once the collect model reports
			// success.
			if(!CollectModel.CollectCraft()) return false;
			_animator.SetInteger("SecondaryItemId", 0);
			_animator.SetBool("CraftMaturityReached", false);
			return true;
		}
	}
}
