/*
 * Places an expansion sign for one expansion id and rebuilds it whenever the board model reports
 * any expansion as added. Setup subscribes to that static event, and OnDestroy removes the
 * subscription. Reload destroys the previous sign and makes a new one from the prefab only while
 * the expansion is adjacent and not yet completed.
 */
using System;
using UnityEngine;
using Belsavel.Core;
using Belsavel.CellBoard;

namespace Belsavel.Expansion
{
	/**
	 * Watches the model and updates with any sign model changes.	 */
	public class ExpansionBehaviour : MonoBehaviour
	{
        [SerializeField]
        private ExpansionSignBehaviour _expansionSignWrapperPrefab;		
        protected int                       _expansionId;
        protected IExpansionFeatureListener _listener;
		protected BoardExpansionFeatureModel 	_model;

		private ExpansionSignBehaviour 			_expansionSignInstance;

		protected IExpansionMessage ExpansionMessage
		{
			get { return SharedExpansionList.Instance.GetExpansionById(_expansionId); }
		}

		public virtual void Setup(
			int 									expansionId,
			BoardExpansionFeatureModel				model,
			IExpansionFeatureListener				listener
		) {
			_expansionId 	= expansionId;
			_model	 	 	= model;
			_listener	 	= listener;

			// Subscribed before the prefab check, so even the self-destroying path below still
			// gets the matching unsubscribe in OnDestroy.
			BoardExpansionFeatureModel.OnExpansionAdded += HandleOnExpansionAdded;

			if (_expansionSignWrapperPrefab == null) {
				GameObject.Destroy(gameObject);
				return;
			}

			Reload();
		}

		protected void OnDestroy()
		{
			BoardExpansionFeatureModel.OnExpansionAdded -= HandleOnExpansionAdded;
		}

		protected virtual void Reload()
		{
			if (_expansionSignInstance != null)
				GameObject.Destroy(_expansionSignInstance.gameObject);

			// A sign is shown only when the expansion is adjacent and has no user expansion in the
			// COMPLETED state; a missing user expansion counts as not completed.
			if (_model.IsAdjacentExpansion(ExpansionMessage) && !(_model.UserExpansion(expansionId:_expansionId) != null && _model.UserExpansion(expansionId:_expansionId).ExpansionState == ExpansionState.COMPLETED)) {

				var expansionSignWrapper 			= UnityEngine.Object.Instantiate<GameObject>(_expansionSignWrapperPrefab.gameObject);
                expansionSignWrapper.transform.parent = transform;
                // Placed at this object's origin.
                expansionSignWrapper.transform.localPosition = Vector3.zero;
                _expansionSignInstance = expansionSignWrapper.GetComponent<ExpansionSignBehaviour>();
				// The board model is passed in as the sign's datasource.
				_expansionSignInstance.Setup(_expansionId, _model, _listener);
			}
		}

		protected virtual void HandleOnExpansionAdded(int expansionId) {
			Reload();	
		}
	}
}
