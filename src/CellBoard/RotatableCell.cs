using UnityEngine;
using UnityEngine.EventSystems;
using Belsavel.InputHandling;
using Belsavel.GameModes;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
	/**
	 * A RotatableObject that enables the snap to target behavior when the object is deleted or when the edit mode changes.
	 */
	public class RotatableCell : RotatableObject, IGameModeListener, IGameModeListener<EditableItemEditMode>
	{
        public bool IsSubscribed { get; set; }

		void Awake() {
			// Registered here and removed in OnDestroy, so listening lasts for this object's whole
			// life.
			EditableItemEditMode.AddListener(this);
		}

		void OnDestroy() {
			EditableItemEditMode.RemoveListener(this);
			// The listener is removed first, then the object snaps. Being destroyed mid-rotation
			// still leaves it at its target.
			SnapToTarget();
		}

		public void WillEnterGameMode() { }
		public void DidEnterGameMode() { }
		public void WillReenterGameMode() { }
		public void DidReenterGameMode() { }
		public void WillLeaveGameMode() { 
			// Leaving edit mode snaps any rotation in progress to its target.
			SnapToTarget();
		}
		public void DidLeaveGameMode() { }
	}
}
