using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;

namespace Belsavel.CameraTools
{
	//!Camera behaviour which explicitely moves and scrolls the camera based off the initially provided collider
	[RequireComponent(typeof(Camera))]
	public class CameraStateLocomotionPlane : CameraStateBehaviour
	{
		//! Attach camera handle
		[HideInInspector]
		private Camera attachedCamera;
		//! The actual position of the camera in the world
		private Vector3 _cameraTargetPosition;
		//! Collider on exit. If camera traverses anywhere outside of this collider, the state is updated to show the camera rebounding
		private Collider  _exitedCollider;

		//! Has the camera been programmatically modified?
		private bool _cameraExternallyMoved;

		//! How much will the camera be affected when you follow the screen panning input
		[Range(0.001f, 1.0f)]
		public float panFollowMultiplier = 1.0f;
		//! How much will the camera be affected when you follow the panning zoom input
		[Range(0.001f, 1.0f)]
		public float zoomMulitplier = 1.0f;
		
		//! In order to bounce the camera back onto the predefined terrain, ammount of distance from the terrain to bounce the camera back by
		[Range(0.001f, 1.0f)]
		public float edgeSlowdownModifier = 0.9f;
		//! In order to bounce the camera back onto the predefined terrain, how quickly do you want the camera to return back to the predefined terrain bounds
		[Range(0.001f, 1.0f)]
		public float edgeReboundSpeed = 0.9f;


		#region MonoBehaviour

		void Start()
		{
			attachedCamera = gameObject.GetComponent<Camera>();
			_cameraTargetPosition = attachedCamera.transform.position;
		}

		#endregion

		#region private properties

		private bool CameraOutOfBounds
		{
			// Bounds here come from trigger callbacks, not from CameraBoundaryChecker. Unity sends
			// those only when one of the objects has a Rigidbody.
			get { return _exitedCollider != null; }
		}

		#endregion

		#region CameraStateBehaviour

		public override CameraState GetStateID()
		{
			return CameraState.PlaneLocomotion;
		}
		
		public override void OnEnterState()
		{
		}
		
		public override void OnExitState()
		{
		}

		//! See CameraStateBehaviour#OnFixedUpdateState()
		public override void OnFixedUpdateState()
		{
			if(CameraOutOfBounds)
			{
				// We went outside of the boundaries of the camera while being externally updated (e.g. zoom)
				if (_cameraExternallyMoved)
				{
					// The nearest point on the exited collider to the target, as given by
					// ClosestPointOnObjectOrientedBoundsWithFixedY.
					Vector3 POI = _exitedCollider.ClosestPointOnObjectOrientedBoundsWithFixedY(_cameraTargetPosition);
					
					Vector3 deltaCameraPOI = _cameraTargetPosition - POI;

					// This equals 1 - m^distance. With m 0.9 at distance 10, 0.9^10 ≈ 0.35, so the
					// target is pulled about 65% back toward the edge. At distance 0 there is no
					// pull.
					float edgeContractionFactor = (1 - 1 / Mathf.Pow(edgeSlowdownModifier, -deltaCameraPOI.magnitude));
					// Keeping the factor below 1 means the contracted target never lands exactly
					// on the edge point.
					edgeContractionFactor = Mathf.Min(0.999f, edgeContractionFactor);
					
					Vector3 contractedCameraTarget = _cameraTargetPosition - deltaCameraPOI * edgeContractionFactor;


					Vector3 deltaPosition = contractedCameraTarget - transform.position;
					transform.position += deltaPosition * panFollowMultiplier;
				}
				// We went outside of the boundaries of the camera from a user touch event (e.g. pan)
				else
				{
					Vector3 deltaPosition = _cameraTargetPosition - transform.position;
					// The target was placed on the edge by HandleEndMovment, so the camera eases
					// back there.
					transform.position += deltaPosition * edgeReboundSpeed;
				}
			}
			// We're not going outside the boundaries of the camera
			else
			{
				Vector3 deltaPosition = _cameraTargetPosition - transform.position;
				transform.position += deltaPosition * panFollowMultiplier;
			}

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
			// Moves along the current forward axis. A positive diff pulls the camera back.
			_cameraTargetPosition -= attachedCamera.transform.forward * zoomMulitplier * deltaMagnitudeDiff;
			_cameraExternallyMoved = true;
		}
		
		//! See CameraController#HandleEndMovment
		public override void HandleEndMovment ()
		{
			if(CameraOutOfBounds)
			{
				// Snaps the target to the edge from where the camera is when the touch ends.
				_cameraTargetPosition = _exitedCollider.ClosestPointOnObjectOrientedBoundsWithFixedY(transform.position);
			}
			
			_cameraExternallyMoved = false;
		}
		#endregion

		#region Collider handling
		//! Assigns a collider that the camera has exited. Otherwise nulls the value
		void OnTriggerEnter(Collider Collider)
		{
			// Entering any trigger clears the out-of-bounds state.
			_exitedCollider = null;
		}
		
		void OnTriggerExit(Collider collider)
		{
			// Leaving any trigger marks the camera out of bounds relative to that collider.
			_exitedCollider = collider;
		}
		#endregion

	}
}
