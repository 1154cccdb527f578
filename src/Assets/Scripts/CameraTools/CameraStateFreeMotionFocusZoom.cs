using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;

namespace Belsavel.CameraTools
{	
	//!Camera behaviour which simulates panning and zooming via camera moving and rotating
	[RequireComponent(typeof(Camera))]
	public class CameraStateFreeMotionFocusZoom : CameraStateBehaviour
	{
		/// <summary>
		/// Compared against sqrMagnitude, so it means a distance of 0.1 units.
		/// </summary>
		const float kSnappingThreshhold = 0.01f;
		/// <summary>
		/// Limits one zoom call to 20% of the normalised zoom range, before zoomMultiplier is
		/// applied.
		/// </summary>
		const float kMaxZoomDelta = 0.2f;

		/// <summary>
		/// Zoom level changes smaller than this are ignored.
		/// </summary>
		const float kEpsilon = 0.01f;
		/// <summary>
		/// Yaw in degrees about world up that is applied to every zoom offset.
		/// </summary>
		const float kIsometricViewingAngle = 45.0f;

		//! A component that performs checks to make sure the camera stays in a predefined bounds
		public CameraBoundaryChecker boundaryChecker;

		//! The target 3D world position of the camera
		Vector3 _cameraTargetPosition;
		//! The target 3D world rotation of the camera
		float _cameraTargetRotation;
		
		//! Holds the corrected 3D world position of the camera if it pans to a location outside of the predefined bounds
		Vector3 _correctedTargetPosition;
		
		//! How much will the camera zoom in or out using the zoom input
		[Range(0.001f, 1.0f)]
		public float zoomMultiplier = 1.0f;

		//! Have we initiated the camera movement programmatically?
		bool _cameraExternallyMoved;
		//! Is zooming being defined from screen to 3D
		private bool _zoomInProgress;

		//! Current target point for the camera to zoom to
		private Vector3 _savedZoomTarget = Vector3.zero;

		//! Normalized representation of how much the camera is currently zoomed
		float _zoomLevel;

		//! How fast (0.0001 ... 1) will the camera move to the edge of the predefined bounds when it bounces back
		[Range(0.001f, 1.0f)]
		public float edgeReboundSpeed = 0.9f;
		//! How fast (0.0001 ... 1) will the camera move when zooming
		[Range(0.001f, 1.0f)]
		public float zoomMoveSpeed = 0.3f;
		//! How fast (0.0001 ... 1) will the camera move when the camera panning event is being called
		[Range(0.001f, 1.0f)]
		public float cameraPanSpeed = 0.5f;

		//! When zoomed in the furthest, how much should the angle be determined as
		[Range(20.0f, 50.0f)]
		public float angleZoomMin = 35.0f;
		//! When zoomed out the closest, how much should the angle be determined as
		[Range(30.0f, 90.0f)]
		public float angleZoomMax = 50.0f;

		//! When zoomed in the furthest, how close should the camera be to the target (using calculated forward vector)
		[Range(10.0f, 30.0f)]
		public float zoomTargetMinDistance = 15.0f;
		//! When zoomed out the closest, how far from the target should the camera be (using calculated forward vector)
		[Range(20.0f, 60.0f)]
		public float zoomTargetMaxDistance = 45.0f;

		//! The curve that determines how much the angle + position should be calculated between the two ratios of [MIN, MAX] depending on the camera's height
		public AnimationCurve rotationTranslationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		//! Camera gameobject in the scene
		[HideInInspector]
		Camera attachedCamera;

		#region MonoBehaviour
		void Awake()
		{
			attachedCamera = gameObject.GetComponent<Camera>();
		}

		void Start()
		{
			_cameraTargetPosition = attachedCamera.transform.position;
			float zoomMin = boundaryChecker.cameraMinHeight;
			float zoomMax = boundaryChecker.cameraMaxHeight;
			// Not clamped here, so a camera that starts outside the height range has a level
			// outside [0, 1] until the first zoom clamps it.
			_zoomLevel = (boundaryChecker.CameraHeight - zoomMin) / (zoomMax - zoomMin);

			// CameraAngle reads _zoomLevel, so it must be computed after the level.
			_cameraTargetRotation = CameraAngle;
		}
		
		#endregion

		#region CameraStateBehaviour
		public override CameraState GetStateID()
		{
			return CameraState.FocusZoom;
		}
		
		public override void OnEnterState()
		{
			_cameraTargetPosition = attachedCamera.transform.position;
			// Resets the targets but keeps _zoomLevel and the saved zoom anchor from earlier use.
			_cameraTargetRotation = CameraAngle;
			_cameraExternallyMoved = false;
			_zoomInProgress = false;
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
					boundaryChecker.IsOutOfBounds(_cameraTargetPosition, out _cameraTargetPosition);
					Vector3 deltaPosition = _cameraTargetPosition - transform.position;

					_correctedTargetPosition = _cameraTargetPosition;
					if(_zoomInProgress) {
						transform.position += deltaPosition * zoomMoveSpeed;
					} else {
						transform.position += deltaPosition * cameraPanSpeed;
					}
				}

				// We went outside of the boundaries of the camera from a user touch event (e.g. pan)
				else
				{
					Vector3 deltaPosition = _correctedTargetPosition - transform.position;
					if(deltaPosition.sqrMagnitude < kSnappingThreshhold)
					{
						transform.position = _correctedTargetPosition;
					}
					transform.position += deltaPosition * edgeReboundSpeed;
					_cameraTargetPosition = _correctedTargetPosition;
				}
			}
			
			// We're not going outside the boundaries of the camera
			else
			{
				Vector3 deltaPosition = _cameraTargetPosition - transform.position;
				_correctedTargetPosition = transform.position;
				if(_zoomInProgress) {
					transform.position += deltaPosition * zoomMoveSpeed;
				} else {
					transform.position += deltaPosition * cameraPanSpeed;
				}
			}

			Vector3 targetCamRotation = transform.localEulerAngles;
			// Pitch eases toward the target angle at zoomMoveSpeed on every step, whether zooming
			// or panning.
			targetCamRotation.x = targetCamRotation.x + (_cameraTargetRotation - targetCamRotation.x) * zoomMoveSpeed;
			transform.localEulerAngles = targetCamRotation;
		}

		//! See CameraController#MoveCameraTarget
		public override void MoveCameraTarget(Vector3 deltaMovementVector)
		{
			_cameraTargetPosition += deltaMovementVector;
			_cameraExternallyMoved = true;
		}
		
		//! See CameraController#ZoomCameraTarget
		public override void ZoomCameraTarget (float deltaMagnitudeDiff, Vector2 zoomCenter)
		{
			// The input is clamped first, so with a multiplier of 1 a single call moves the level
			// by at most 0.2.
			float magnitudeDiffClamped = zoomMultiplier * Mathf.Clamp(deltaMagnitudeDiff, -kMaxZoomDelta, kMaxZoomDelta);

			float originalZoomLevel = _zoomLevel;
			_zoomLevel = Mathf.Clamp01(_zoomLevel + magnitudeDiffClamped);
			// Also returns at the 0 and 1 limits, where the clamped level cannot move, leaving the
			// targets untouched.
			if (Mathf.Abs(originalZoomLevel - _zoomLevel) < kEpsilon)
				return;
			
			Vector3 newZoomTarget = boundaryChecker.GroundPositionFromScreenPoint(zoomCenter);
			// The anchor is fixed by the first zoom call of a gesture and kept until
			// HandleEndMovment. Moving the pinch centre afterwards does not shift it.
			if(!_zoomInProgress)
				_savedZoomTarget = newZoomTarget;

			// FindTargetCameraPosition reads _cameraTargetRotation, so the rotation must be
			// updated first.
			_cameraTargetRotation = CameraAngle;
			
			_cameraTargetPosition = FindTargetCameraPosition(CameraDistance);
			_cameraExternallyMoved = true;
			
			_zoomInProgress = true;
		}
		
		//! See CameraController#HandleEndMovment
		public override void HandleEndMovment ()
		{
			if(boundaryChecker.IsOutOfBounds(transform.position, out _correctedTargetPosition))
			{
				_cameraTargetPosition = _correctedTargetPosition;
			}
			// Clearing this lets the next zoom gesture pick a new anchor.
			_zoomInProgress = false;
			_cameraExternallyMoved = false;
		}

		#endregion
		
		//! Calculates the new position of the camera
		/*!
		 * \param d How far we need to be to the target position
		 * 
		 * The calculation uses the rotation of the camera and a Right vector to determine how to properly orientate ourselves in the world and pan towards the predetermined offset from the target
		 */
		Vector3 FindTargetCameraPosition(float d)
		{
			// Rotating (0, 0, d) by minus the angle about X gives (0, d·sin a, d·cos a). For
			// example, d 30 at 30 degrees gives about (0, 15, 26).
			Vector3 zoomVector = Quaternion.AngleAxis(-_cameraTargetRotation, Vector3.right) * new Vector3(0, 0, d);
			
			// The offset is spun about world up and then added to the saved anchor. The camera's
			// own yaw is not changed here.
			Vector3 orientedZoomVector = Quaternion.AngleAxis(kIsometricViewingAngle, Vector3.up) * zoomVector;
			
			return orientedZoomVector + _savedZoomTarget;
		}

		#region private getters
		//! Calculates how much our current height is and normalize it with a predetermined curve to determine how far should we zoom in and pan to/from
		private float CameraDistance {

			get{
				float cameraRatio = rotationTranslationCurve.Evaluate(_zoomLevel);
				// With zoom level 0.5 the ease curve gives 0.5, so the distance is 15 + 0.5 × 30 =
				// 30.
				return cameraRatio * (zoomTargetMaxDistance - zoomTargetMinDistance) + zoomTargetMinDistance;
			}
		}

		//! Calculates the camera angle from the zoom level normalized with a predetermined curve
		private float CameraAngle {
			get {
				float cameraRatio = rotationTranslationCurve.Evaluate(_zoomLevel);
				// The same curve drives the angle: a level of 0.5 gives 35 + 0.5 × 15 = 42.5
				// degrees.
				return cameraRatio * (angleZoomMax - angleZoomMin) + angleZoomMin;
			}
		}
		#endregion
	}
}
