using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;

namespace Belsavel.CameraTools
{
	//!Behaviour that scrolls the camera when moved to the edges of the screen
	public class CameraStateDragItem : CameraStateBehaviour
	{
		//! Handles to the cameras gameobject in the world
		[HideInInspector]
		Camera _attachedCamera;
		
		//! When a single finger is pressing on the screen, we need to keep track of it
		Vector2 _lastTouchPosition;
		Vector3 _lastMovementVector = Vector3.zero;
		
		/// Determines how fast the camera moves when you scroll to the edges of the screen
		[Range(0.001f, 1.0f)]
		public float edgeMovementMagnitude = 0.06f;

		//! Edge boundaries on the screen (defined in screen width ratio)
		[Range(0.001f, 1.0f)]
		public float scrollEdgeRatio = 0.15f;

		//! How long (in seconds) the touch has been on the edge
		float _scrollEdgeTime;
		[Range(0.001f, 1.0f)]
		public float scrollEdgeDelay = 0.3f;

		//! Free Motion behaviour which overwrites how we scroll on the edges
		CameraStateBehaviour _freeMotion;

		#region MonoBehaviour

		void Awake()
		{
			_attachedCamera = GetComponent<Camera>();
			// Edge scrolling is forwarded to the controller's starting state. This needs a
			// CameraController on the same object.
			_freeMotion = GetComponent<CameraController>().GetStartingState();
		}
		
		#endregion
		
		#region CameraStateBehaviour

		public override CameraState GetStateID()
		{
			return CameraState.DragScroll;
		}
		
		public override void OnEnterState()
		{
			_scrollEdgeTime = 0;
		}
		
		public override void OnExitState()
		{
		}

		//! See CameraStateBehaviour#UpdateTouchPosition
		public override void UpdateTouchPosition (Vector2 touchPosition)
		{
			// A repeated position keeps the previous movement vector, so a finger held still in an
			// edge band keeps scrolling.
			if(touchPosition == _lastTouchPosition)
				return;

			_lastTouchPosition = touchPosition;

			// All four bands are sized from Screen.width, including top and bottom. A ratio of
			// 0.15 on a 1000-pixel-wide screen gives 150-pixel bands.
			float edgeBoundaryRatio = scrollEdgeRatio * Screen.width;

			float edgeLeft = edgeBoundaryRatio;
			float edgeRight = edgeBoundaryRatio;

			float edgeY = edgeBoundaryRatio;
			
			float distanceRight = (Screen.width - edgeRight);
			float edgeTop = (Screen.height - edgeY);
			
			_lastMovementVector = Vector3.zero;
			
			if(touchPosition.x < edgeLeft)
			{
				// Speed grows with depth into the band. A touch at x = 50 in a 150-pixel band with
				// magnitude 0.06 gives 6, scaled by the frame's deltaTime.
				float distanceLeft = Mathf.Max(0, edgeLeft - touchPosition.x) * edgeMovementMagnitude;
				_lastMovementVector += (-_attachedCamera.transform.right) * Time.deltaTime * distanceLeft;
			}
			if(touchPosition.x > distanceRight)
			{
				float distanceLeft = Mathf.Max(0, touchPosition.x - distanceRight) * edgeMovementMagnitude;
				_lastMovementVector += _attachedCamera.transform.right * Time.deltaTime * distanceLeft;
			}
			if(touchPosition.y < edgeY)
			{
				float distanceTop = Mathf.Max(0, edgeY - touchPosition.y) * edgeMovementMagnitude;
				// The vertical bands move along a fixed world diagonal of forward plus right,
				// independent of the camera's rotation.
				_lastMovementVector += (Vector3.forward + Vector3.right) * Time.deltaTime * distanceTop;
			}
			if(touchPosition.y > edgeTop)
			{
				float distanceTop = Mathf.Max(0, touchPosition.y - edgeTop) * edgeMovementMagnitude;
				_lastMovementVector += (-Vector3.forward - Vector3.right) * Time.deltaTime * distanceTop;
			}
		}

		//! See CameraStateBehaviour#OnFixedUpdateState()
		public override void OnFixedUpdateState()
		{
			// The free motion state is stepped every fixed update, so the camera keeps easing
			// toward its target even when no scrolling happens.
			_freeMotion.OnFixedUpdateState();
			if (_lastMovementVector == Vector3.zero)
			{
				_scrollEdgeTime = 0;
				return;
			}
			
			// Scrolling begins only after the touch has stayed in a band for scrollEdgeDelay
			// seconds. Leaving all bands resets the timer.
			if (_scrollEdgeTime < scrollEdgeDelay)
			{
				_scrollEdgeTime += Time.deltaTime;
			}
			else
			{
				_freeMotion.MoveCameraTarget(_lastMovementVector);
			}

		}

		#endregion
	}
}
