using Belsavel.Core;
using System.Collections.Generic;
using Belsavel.Core.GameContext;
using Belsavel.Expansion;

namespace Belsavel.CellBoard
{
	/// <summary>
	/// Expansion data source that reads through the SharedBoard and SharedExpansionList singletons
	/// on every access.
	/// </summary>
	public class BoardExpansionFeatureModel : IExpansionFeatureDatasource {


		#region Properties

		/// <summary>
		/// Shared board model.
		/// </summary>
		protected SharedBoard BoardModel
		{
			get
			{
				return Singleton<SharedBoard>.Instance;
			}
		}
		
		/// <summary>
		/// Shared expansion list model.
		/// </summary>
		protected SharedExpansionList ExpansionListModel
		{
			get
			{
				return Singleton<SharedExpansionList>.Instance;
			}
		}

		/// <summary>
		/// User model
		/// </summary>
		protected UserInfo UserModel
		{
			get
			{
				return Singleton<UserInfo>.Instance;			
			}
		}

		/// <summary>
		/// Border rect of all currently owned expansions
		/// </summary>
		protected IntRect BoundingRect
		{
			get 
			{
				return BoardModel.BoundingRect;
			}
		}

		public UserExpansionDictionaryMessage UserExpansions
		{
			get
			{
				return BoardModel.UserExpansions;
			}
		}

		public GroundMessage Ground
		{
			get
			{
				return BoardModel.Ground;
			}
		}
			
		#endregion

		#region Fetching & Changing Model Data

		public int NumUserExpansions()
		{
			// Unlike UserExpansion below, this has no null guard on UserExpansions or its data.
			return UserExpansions.data.Count;
		}

		public UserExpansionMessage UserExpansion(int expansionId)
		{
			UserExpansionMessage userExpansion = null;
			if (UserExpansions != null && UserExpansions.data != null) {
				UserExpansions.data.TryGetValue (expansionId, out userExpansion);
			}
			return userExpansion;
		}

		public void AddUserExpansion(UserExpansionMessage expansion)
		{
			UserExpansions.data.Add(expansion.expansionId, expansion);
		}
		
		public delegate void ExpansionAddedCallback(int expansionId);
		/// <summary>
		/// Starts as an empty delegate so it can always be invoked, even with no subscribers.
		/// </summary>
		private static ExpansionAddedCallback OnExpansionAddedCallback = delegate(int expansionId) {};
				
		public static event ExpansionAddedCallback OnExpansionAdded
		{
			add
			{
				OnExpansionAddedCallback += value;
			}
			remove
			{
				OnExpansionAddedCallback -= value;
			}
		}
		#endregion

		#region Expansions

		/// <summary>
		/// Returns the adjacent expansions for this board
		/// </summary>
		/// <returns>The adjacent expansions.</returns>
		public List<IExpansionMessage> AdjacentExpansions()
		{
			var expansions = new List<IExpansionMessage>();
			foreach(var obj in ExpansionListModel.Expansions) {
				var expansion = obj as IExpansionMessage;
				// Disabled expansions and expansions that never show a sign are skipped before any
				// lookup.
				if (expansion.BaseExpansion.IsDisabled || expansion.BaseExpansion.NeverHasSign) {
					continue;
				}

				var userExpansion = UserExpansion(expansion.BaseExpansion.expansionId);

				// An expansion is offered while the user has no record of it or has not completed
				// it, and only if it touches the board.
				if (UserExpansionNotFinished(userExpansion) && IsAdjacentExpansion(expansion)) {
					expansions.Add( expansion );
				}
			}
			return expansions;
		}

		/// <summary>
		/// Returns true if the expasion is adjacent to at least 1 of the board's valid bounding rects
		/// </summary>
		/// <returns><c>true</c>, if the expansion is adjacent, <c>false</c> otherwise.</returns>
		/// <param name="expansion">Expansion.</param>
		public virtual bool IsAdjacentExpansion(IExpansionMessage expansion) 
		{
			// Locked expansions are never adjacent, whatever their position.
			if (expansion == null || expansion.BaseExpansion.IsDisabled || expansion.BaseExpansion.IsLocked) {
				return false;
			}
			var allValidRects = BoardModel.ValidBoundingRects;
			var rectToCheck = expansion.BaseExpansion.IntBoundingRect;
			for (int i = 0; i < allValidRects.Count; i++) {
				// Checked against each valid rect separately rather than the union BoundingRect.
				// This way, empty space inside the union's corners does not count as adjacency.
				if (rectToCheck.Adjacent(allValidRects[i])) {
					return true;
				}
			}
			return false;
		}

		protected virtual bool UserExpansionNotFinished(UserExpansionMessage userExpansion)
		{
			return (userExpansion == null || userExpansion.IsComplete == false);
		}

		protected virtual bool CanStartUserExpansion(int expansionId)
		{
			// Any existing record blocks a restart, whether complete or not.
			if (UserExpansions.data.ContainsKey(expansionId)) {
				return false;
			}
			return true;
		}


		public virtual bool StartUserExpansion(int expansionId)
		{
			if (!CanStartUserExpansion (expansionId)) {
				return false;
			}

			// The base version only broadcasts and adds no user expansion record.
			BroadcastExpansionStartedForQuests (expansionId);

			return true;
		}

		/// <summary>
		/// Finishes the user expansion after the visuals are shown
		/// </summary>
		/// <param name="expansionId">Expansion identifier.</param>
		/// <param name="groundTileId">Ground tile identifier.(value passed should not be 0)</param>
		public virtual void FinishUserExpansion(int expansionId, int groundTileId)
		{
			// The base version ignores groundTileId and only notifies subscribers.
			OnExpansionAddedCallback(expansionId);
		}

		protected virtual void BroadcastExpansionStartedForQuests(int expansionId)
		{

		}
		#endregion
	}
}
