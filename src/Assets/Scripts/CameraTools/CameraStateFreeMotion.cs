using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;

namespace Belsavel.CameraTools
{	
	//!Responsible for panning and zooming the camera to a predefined area
	[RequireComponent(typeof(Camera))]
	public class CameraStateFreeMotion : CameraStateBehaviour
	{
		//Determines how close the camera should be to the target before we stop panning
		const float SNAPPING_THRESHOLD = 0.01f;

		//! Cameras gameobject in the scene
		[HideInInspector]
		Camera attachedCamera;
		//! A component that performs checks to make sure the camera stays in a predefined bounds
		public CameraBoundaryChecker boundaryChecker;

		//! Have we initiated the camera movement programmatically?
		bool _cameraExternallyMoved;

		//! The current target position we want to move
		Vector3 _cameraTargetPosition;
		//! Position calculated by the CameraBoundaryChecker's IsOutOfBounds() method if we exit predefined bounds
		Vector3 _correctedTargetPosition;
		float _zoomMin;
		float _zoomMax;
		
		//! How fast (0.0001 ... 1) will the camera move when the move event is being called
		[Range(0.001f, 1.0f)]
		public float cameraMoveSpeed = 0.3f;
		//! How fast (0.0001 ... 1) will the camera move to the edge of the predefined bounds when it bounces back
		[Range(0.001f, 1.0f)]
		public float edgeReboundSpeed = 0.9f;
		//! How much will the camera zoom in or out using the zoom input
		[Range(0.001f, 1.0f)]
		public float zoomMulitplier = 1.0f;

		//! When zoomed in the furthest, how much should the angle be determined as
		[Range(20.0f, 50.0f)]
		public float angleZoomMin = 40.0f;
		//! When zoomed out the closest, how much should the angle be determined as
		[Range(30.0f, 90.0f)]
		public float angleZoomMax = 80.0f;
		//! The curve that determines how much the angle should be calculated between the two ratios of [MIN, MAX] depending on the camera's height
		public AnimationCurve angleTranslationCurve = AnimationCurve.Linear(0, 0, 1, 1);

		#region MonoBehaviour

		void Awake()
		{
			attachedCamera = gameObject.GetComponent<Camera>();
		}

		void Start()
		{
			_cameraTargetPosition = attachedCamera.transform.position;
			// The height range is copied once, after the checker's Awake has forced max above min.
			// Later changes to the checker are not picked up.
			_zoomMin = boundaryChecker.cameraMinHeight;
			_zoomMax = boundaryChecker.cameraMaxHeight;
		}
		#endregion

		#region CameraStateBehaviour
		public override CameraState GetStateID()
		{
			return CameraState.PlaneLocomotion;
		}
		
		public override void OnEnterState()
		{
			_cameraTargetPosition = attachedCamera.transform.position;
			_cameraExternallyMoved = false;
		}
		
		public override void OnExitState()
		{
		}

		//! See CameraStateBehaviour#OnFixedUpdateState()
		public override void OnFixedUpdateState()
		{
			if (boundaryChecker.IsOutOfBounds(transform.position, out _correctedTargetPosition))
			{
				// We went outside of the boundaries of the camera while being externally updated (e.g. zoom)
				if (_cameraExternallyMoved)
				{
					// Clamps the target itself, so the following steps ease toward a valid
					// position instead of the raw input.
					boundaryChecker.IsOutOfBounds(_cameraTargetPosition, out _cameraTargetPosition);
					Vector3 deltaPosition = _cameraTargetPosition - transform.position;
					_correctedTargetPosition = _cameraTargetPosition;
					transform.position += deltaPosition * cameraMoveSpeed;
				}

				// We went outside of the boundaries of the camera from a user touch event (e.g. pan)
				else
				{
					Vector3 deltaPosition = _correctedTargetPosition - transform.position;
					// sqrMagnitude below 0.01 means the camera is within 0.1 units.
					if(deltaPosition.sqrMagnitude < SNAPPING_THRESHOLD) {
						transform.position = _correctedTargetPosition;
					}
					transform.position += deltaPosition * edgeReboundSpeed;
					// The target follows the corrected position, so once the pan stops the camera
					// stays at the edge.
					_cameraTargetPosition = _correctedTargetPosition;
				}
			}
			
			// We're not going outside the boundaries of the camera
			else
			{
				Vector3 deltaPosition = _cameraTargetPosition - transform.position;
				_correctedTargetPosition = transform.position;
				// Eases by a fixed fraction per step. At 0.3, 30% of the remaining distance is
				// covered each fixed step.
				transform.position += deltaPosition * cameraMoveSpeed;
			}

			Vector3 updatedRotation = transform.localEulerAngles;
			// Pitch is recomputed from the forward-axis height every step, so tilt always follows
			// zoom.
			updatedRotation.x = CameraAngle(boundaryChecker.CameraHeight);
			transform.localEulerAngles = updatedRotation;
		}

		//! See CameraController#MoveCameraTarget
		public override void MoveCameraTarget(Vector3 deltaMovementVector)
		{
			_cameraTargetPosition = _cameraTargetPosition + deltaMovementVector;
			_cameraExternallyMoved = true;
		}
		
		//! See CameraController#ZoomCameraTarget
		public override void ZoomCameraTarget (float deltaMagnitudeDiff, Vector2 pinchCenter)
		{
			// The ground point under the pinch is taken before zooming, so it can be kept under
			// the pinch afterwards.
			Vector3 originGroundPosition = boundaryChecker.GroundPositionFromScreenPoint(pinchCenter);

			float originalHeight = boundaryChecker.CameraHeight;

			float targetHeight = originalHeight + zoomMulitplier * deltaMagnitudeDiff;

			Vector3 updatedCamRotation = transform.localEulerAngles;

			Vector3 originalTransform = transform.position;
			// A positive deltaMagnitudeDiff raises the target height and moves the camera
			// backwards along forward.
			Vector3 updatedCamPosition = transform.position + transform.forward * (originalHeight - targetHeight);
			// The transform is moved and rotated only temporarily, so the second raycast sees the
			// zoomed view. It is restored at the end of this method, and the real movement happens
			// in the fixed step.
			transform.position = updatedCamPosition;
			
			transform.localEulerAngles = new Vector3(
					CameraAngle(targetHeight),
					updatedCamRotation.y,
					updatedCamRotation.z);

			Vector3 targetGroundPosition = boundaryChecker.GroundPositionFromScreenPoint(pinchCenter);
			
			// When out of bounds, the corrected position from IsOutOfBounds becomes the target and
			// the pinch anchoring is skipped.
			if(!boundaryChecker.IsOutOfBounds(transform.position, out _cameraTargetPosition))
			{
				Vector3 deltaPosition = targetGroundPosition - originGroundPosition;
				// Offsets the drift of the pinch point. If it slid 2 units right after the zoom,
				// the target moves 2 units left.
				_cameraTargetPosition = updatedCamPosition - deltaPosition;
			}
			
			transform.position = originalTransform;
			transform.localEulerAngles = updatedCamRotation;

			_cameraExternallyMoved = true;
		}
		
		//! See CameraController#HandleEndMovment
		public override void HandleEndMovment ()
		{
			// On release, an out-of-bounds target becomes the nearest valid position. Clearing the
			// flag sends later steps down the rebound path.
			if(boundaryChecker.IsOutOfBounds(transform.position, out _correctedTargetPosition))
			{
				_cameraTargetPosition = _correctedTargetPosition;
			}

			_cameraExternallyMoved = false;
		}

		#endregion

		//! Calculates the angle to pan the camera downwards
		/*!
		 * \param cameraHeight The height we need to know how far in between the two ratios we are and then figure out the angle for pan
		 */
		private float CameraAngle(float cameraHeight)
		{
			// Maps min height to 0 and max to 1. With min 10, max 50 and height 30 the ratio is
			// 0.5; a linear curve over 40 to 80 degrees then gives 60.
			float cameraRatio = angleTranslationCurve.Evaluate((cameraHeight - _zoomMin) / (_zoomMax - _zoomMin));
			return angleZoomMin + (angleZoomMax - angleZoomMin) * cameraRatio;
		}
	}
}
