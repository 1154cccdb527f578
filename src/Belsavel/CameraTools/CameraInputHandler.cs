/*
 * Reads touches every frame and drives the CameraController on the same object. Two fingers zoom
 * by the change in their distance. One finger pans by how far its point on the ground plane moved,
 * unless the touch began on a draggable object. While a board cell is dragged, the controller
 * switches to its drag-scroll state, and afterwards it returns to its starting state.
 */
using Belsavel.CellBoard;
using Belsavel.InputHandling;
using UnityEngine;

namespace Belsavel.CameraTools
{
	//!Finds the points of the board the camera looks at and turns the touches into the camera's pans and zooms
	public class CameraInputHandler : MonoBehaviour
	{
		//! Height of the board's ground plane
		public float groundHeight = 0.0f;

		CameraController _controller;
		Camera _camera;
		bool _panning;
		bool _pinching;
		Vector2 _lastTouchPosition;
		float _lastPinchDistance;

		void Awake()
		{
			_controller = GetComponent<CameraController>();
			_camera = GetComponent<Camera>();
			CellEventManager.OnCellDragStarted += HandleOnCellDragStarted;
			CellEventManager.OnCellDragEnded += HandleOnCellDragEnded;
		}

		void OnDestroy()
		{
			CellEventManager.OnCellDragStarted -= HandleOnCellDragStarted;
			CellEventManager.OnCellDragEnded -= HandleOnCellDragEnded;
		}

		void Update()
		{
			if (Input.touchCount >= 2)
			{
				Touch first = Input.GetTouch(0);
				Touch second = Input.GetTouch(1);
				float distance = (first.position - second.position).magnitude;
				// The first two-finger frame only records the distance. Later frames zoom by the
				// last distance minus the current one, so spreading the fingers from 200 to 260
				// pixels passes -60.
				if (_pinching)
				{
					_controller.ZoomCameraTarget(_lastPinchDistance - distance, (first.position + second.position) * 0.5f);
				}
				// Lifting either finger ends the pinch at once and ends the movement, though that
				// frame's distance is still stored.
				_pinching = first.phase != TouchPhase.Ended && second.phase != TouchPhase.Ended;
				// A pinch cancels any pan, so one finger left on the screen does not pan until a
				// new touch begins.
				_panning = false;
				_lastPinchDistance = distance;
				if (!_pinching)
				{
					_controller.HandleEndMovment();
				}
				return;
			}
			if (TouchInput.IsTouchDown)
			{
				// A new touch pans only when no pinch is still marked and it does not start on a
				// DraggableObject, so touching a draggable does not move the camera.
				_panning = !_pinching && !TouchStartsOnDraggable(TouchInput.TouchPosition);
				_lastTouchPosition = TouchInput.TouchPosition;
			}
			else if (TouchInput.IsTouching)
			{
				_controller.UpdateTouchPosition(TouchInput.TouchPosition);
				Vector3 from;
				Vector3 to;
				// Both screen points are projected onto the ground plane, and the target moves by
				// old minus new, so dragging right moves the target left. If either ray misses the
				// plane, that frame's movement is dropped, but the last position is still updated.
				if (_panning && Raycast(_camera.ScreenPointToRay(_lastTouchPosition), out from) && Raycast(_camera.ScreenPointToRay(TouchInput.TouchPosition), out to))
				{
					_controller.MoveCameraTarget(from - to);
				}
				_lastTouchPosition = TouchInput.TouchPosition;
			}
			else if (TouchInput.IsTouchUp)
			{
				if (_panning)
				{
					_controller.HandleEndMovment();
				}
				_panning = false;
				_pinching = false;
			}
		}

		bool TouchStartsOnDraggable(Vector2 touchPosition)
		{
			RaycastHit hit;
			return Physics.Raycast(_camera.ScreenPointToRay(touchPosition), out hit) && hit.collider.GetComponentInParent<DraggableObject>() != null;
		}

		void HandleOnCellDragStarted(IEditableGridItem cell, Vector3 position)
		{
			_controller.ChangeState(CameraStateBehaviour.CameraState.DragScroll);
		}

		void HandleOnCellDragEnded(IEditableGridItem cell, Vector3 position)
		{
			// Returns to the starting state, whatever state was current before the drag.
			_controller.ChangeState(_controller.GetStartingState().StateID);
		}

		//! Intersects a ray with the ground plane of the board
		public bool Raycast(Ray ray, out Vector3 groundPosition)
		{
			// A horizontal plane at groundHeight. A ray parallel to it or pointing away from it
			// misses, and the returned point is then zero.
			Plane groundPlane = new Plane(Vector3.up, new Vector3(0.0f, groundHeight, 0.0f));
			float enter;
			if (groundPlane.Raycast(ray, out enter))
			{
				groundPosition = ray.GetPoint(enter);
				return true;
			}

			groundPosition = Vector3.zero;
			return false;
		}
	}
}
