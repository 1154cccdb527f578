/*
 * Each frame, checks whether a tap ended outside this object and, if so, disables the configured
 * game mode. A press resets the drag state, movement beyond the threshold marks a drag, and only a
 * release without a drag is checked by raycasting through the EventSystem.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Belsavel.InputHandling;
using Belsavel.GameModes;
using TypeReferences;

namespace Belsavel.CellBoard
{
	// Taps outside of an object to exit a gameMode. Ignores touch events on UI elements.
	[RequireComponent(typeof(TappableObject))]
	public class TapOutsideObjectToExitGameMode : MonoBehaviour
	{
		private bool _dragged = false;
		[SerializeField]
		private float   _dragThreshold = 50f;

		private Vector3 _touchDownPosition = Vector3.zero;

		[ClassExtendsAttribute(typeof(GameMode))]
		public ClassTypeReference gameMode;

		public KeyCode debugKeyPress = KeyCode.Space;

		public string[] ignoreTags = new string[]{};
		
		private void Update() {
			if (IsTappingOutsideObject()) {
				GameModeManager.Instance.DisableGameMode(gameMode.Type);
			}
		}

		private bool IsTappingOutsideObject() {
			if (Input.GetKey(debugKeyPress)) {
				// Holding the debug key counts as an outside tap on every frame while it is held.
				return true;
			}

			// Track down taps.
			if (TouchInput.IsTouchDown) {
				_touchDownPosition = (Vector3)TouchInput.TouchPosition;
				_dragged = false;
				return false;
			// Track clicks and drags.
			} else if (!_dragged && TouchInput.Phase == TouchPhase.Moved && Vector3.Distance(_touchDownPosition, (Vector3)TouchInput.TouchPosition) > _dragThreshold) {
				_dragged = true;
			}

			// Track up taps.
			if (!TouchInput.IsTouchUp) {
				return false;
			}

			if (_dragged) {
				// The flag is cleared here so the next tap starts fresh.
				_dragged = false;
				return false;
			}

			var list = new List<RaycastResult>();
			var pointerData = new PointerEventData(EventSystem.current);
			pointerData.position = TouchInput.TouchPosition;
			EventSystem.current.RaycastAll(pointerData, list);

			// Any hit with an ignored tag, or on this object itself, cancels the exit.
			foreach (RaycastResult c in list) {
				foreach (string s in ignoreTags) {
					if (c.gameObject.CompareTag(s)) {
						return false;
					}
				}
				if (c.gameObject == gameObject) {
					return false;
				}
			}

			return true;
		}
	}
}
