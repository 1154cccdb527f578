/*
 * A sign for one expansion, driven by an Animator state machine. Setup stores the id and listener,
 * builds an ExpansionModel from the shared expansion list, attaches a cloned animator controller
 * loaded from Resources by name, gives each ExpansionStateMachineBehaviour in it a back-reference,
 * and sets the unlocked and timer-finished bools from the model. Starting, fertilizing and
 * finishing the timer then work by setting those same animator bools, and the state queries
 * compare the current full-path state hash on layer 0.
 */
using System;
using UnityEngine;
using Belsavel.Core;
using Belsavel.CellBoard;
using Belsavel.Expansion;
using Belsavel.InputHandling;

namespace Belsavel.Expansion
{
	public class ExpansionSignBehaviour : MonoBehaviour
	{
		[SerializeField]
		protected 	Animator 							_animator;
		protected 	int  								_expansionId;
		public 		ExpansionModel 						ExpansionModel;
		[SerializeField] GameObject						_expansionSignArtHolder;
		protected	IExpansionFeatureListener			_listener;

		public 	Action	OnSelected 		= delegate(){};

		/// <summary>
		/// These are full-path hashes, so they match only states named exactly like this in the
		/// controller's base layer.
		/// </summary>
		protected 	static int 	kIdleState 			= Animator.StringToHash("Base Layer.Idle");
		protected 	static int 	kExpandingState 	= Animator.StringToHash("Base Layer.Expanding");
		protected 	static int 	kReadyToCleanupState= Animator.StringToHash("Base Layer.Cleanup");
		protected 	const  int 	kExpandStateLayer 	= 0;

		public GameObject ExpansionSignArtHolder{ 
			get{return _expansionSignArtHolder;}
		}

		protected virtual string AnimatorControllerName
		{
			get {
				return "ExpansionStateMachine";
			}
		}

		public long TimeElapsed
		{
			get { return ExpansionModel.TimeElapsed; }
		}

		public long Maturity
		{
			get { return ExpansionModel.Maturity; }
		}

		public long TimeLeft
		{
			get { return ExpansionModel.TimeLeft; }
		}
		
		public int FertilizeCost
		{
			get { return ExpansionModel.FertilizeCost; }
		}
		
		public bool IsExpansionTimerFinished
		{
			get { return ExpansionModel.IsExpansionTimerFinished; }
		}

		protected UserExpansionMessage UserExpansion
		{
			// Null-safe, unlike the other wrappers, which dereference ExpansionModel directly and
			// assume Setup has run.
			get { return ExpansionModel == null ?
													null :
													ExpansionModel.UserExpansion;}
		}

		protected IExpansionMessage ExpansionMessage
		{
			// Looked up in SharedExpansionList on every access rather than cached; unknown ids
			// give null.
			get { return SharedExpansionList.Instance.GetExpansionById(_expansionId); }
		}

		public int ExpansionId
		{
			get
			{
				return ExpansionModel.ItemId;
			}
		}

		protected virtual void Awake() {
		}

		protected virtual void OnDestroy()
		{
			// Dereferences ExpansionModel without a check, so it relies on Setup having created
			// the model.
			ExpansionModel.CleanUp();
			CleanupStateMachine();
		}

		/**
		 * Sets up the ExpansionSign and the correct state starting point.
		 */
		public virtual void Setup(
			int 						expansionId,
			IExpansionFeatureDatasource datasource,
			IExpansionFeatureListener	listener
		){
			_expansionId = expansionId;
			_listener	 = listener;

			LoadExpansionModel (datasource);

			// Setup and attach the animatorController and behaviours.
			_animator = gameObject.GetOrAddComponent<Animator>();
			// Each sign gets its own instantiated copy of the controller asset loaded from
			// Resources under AnimatorControllerName, which subclasses can override.
			_animator.runtimeAnimatorController = UnityEngine.Object.Instantiate<RuntimeAnimatorController>(UnityEngine.Resources.Load<RuntimeAnimatorController>(AnimatorControllerName));
			
			// Must run after the controller is assigned, because the behaviours come from that
			// controller.
			ExpansionStateMachineBehaviour[] stateMachines = _animator.GetBehaviours<ExpansionStateMachineBehaviour>();
			foreach (ExpansionStateMachineBehaviour esmb in stateMachines){
				esmb.ExpansionBehaviour = this;
			}
			
			// Check if the expansion is unlocked.
			_animator.SetBool("ExpansionUnlocked", 		ExpansionModel.ExpansionUnlocked);
			// These two bools set where the state machine starts, for example straight to the
			// finished state when the user expansion is already mature.
			_animator.SetBool("ExpansionTimerFinished",	ExpansionModel.IsExpansionTimerFinished);
		}

		protected virtual void LoadExpansionModel (IExpansionFeatureDatasource datasource)
		{
			ExpansionModel = new ExpansionModel(ExpansionMessage, datasource);
		}

		private void CleanupStateMachine()
		{
			gameObject.RemoveComponent<Animator>();
		}
		
		public bool IsCurrentState(int stateHash)
		{
			return _animator.GetCurrentAnimatorStateInfo(	kExpandStateLayer).fullPathHash ==
					stateHash;
		}
		
		public bool IsIdle()
		{
			return IsCurrentState(kIdleState);
		}
		
		public bool IsExpanding()
		{
			return IsCurrentState(kExpandingState);
		}
		
		public bool IsReadyToCleanup()
		{
			return IsCurrentState(kReadyToCleanupState);
		}
		
		/**
		 * Tell the server we're starting an expansion
		 * Start the timer on the client.
		 */
		public bool StartExpansion()
		{

			// Don't run if the user isn't allowed to start another user expansion.
			if(!ExpansionModel.CanStartUserExpansion())
			{
				// When a user expansion already exists, the current selection is cleared and
				// nothing else changes.
				Singleton<SelectionManager>.Instance.Deselect();
				return false;
			}

			// The listener can refuse; then neither the model nor the animator is changed.
			if(!_listener.StartUserExpansion(_expansionId))
				return false;
			ExpansionModel.StartUserExpansion();
			_animator.SetBool("ExpansionUnlocked", true);
			return true;
		}

		/**
		 * Tells the state machine to let us transition to a different state. The animation loops
		 * back onto itself until ExpansionTimerFinished is set to true.
		 */
		public void FinishExpansionTimer()
		{
			_animator.SetBool("ExpansionTimerFinished", true);
		}
		
		/*
		 * Tells the server to Fertilize the expansion.
		 * Succesful fertilization reduces either time to complete or resources to complete.
		 */
		public virtual bool ExpansionFertilize()
		{
			// Only a successful fertilize moves the animator on; on failure the timer loop carries
			// on.
			var expansionFertilized = ExpansionModel.FertilizeExpansion();

			if(expansionFertilized)
			{
				FinishExpansionTimer();
			}

			return expansionFertilized;
		}
		
		public int FertilizeCurrencyMissing
		{
			get { return ExpansionModel.FertilizeCurrencyMissing; }
		}
	}
	
	public abstract class ExpansionStateMachineBehaviour : StateMachineBehaviour
	{
		public ExpansionSignBehaviour ExpansionBehaviour { get; set; }
	}
}
