using UnityEngine;

namespace Belsavel.CameraTools
{
	//!Moves the camera to the position provided until it reaches the destination
	[RequireComponent(typeof(Camera))]
	public class CameraStateCenter : CameraStateBehaviour
	{
		Camera attachedCamera;

		public CameraInputHandler cameraInputHandler;

		/*!
			localy calculated data
		*/
		Vector3 _targetCameraPosition;
		Vector3 _deltaMovementVector;

		CameraState _previousCameraState;

		//! The speed in which we're approaching the destination
		[Range(0.001f, 1.0f)]
		public float cameraCenterSpeed = 0.1f;

		#region MonoBehaviour

		void Start ()
		{
			attachedCamera = gameObject.GetComponent<Camera>();

			if(cameraInputHandler == null)
			{
				Debug.LogError("CameraStateCenter: No CameraInputHandler found");
			}
		}

		#endregion

		#region CameraStateBehaviour

		public override CameraState GetStateID()
		{
			return CameraState.CenterPosition;
		}

		public override void OnEnterState() {}

		public override void OnExitState() {}

		//! See CameraStateBehaviour#OnFixedUpdateState()
		public override void OnFixedUpdateState()
		{
			// Snaps once the remaining distance is no more than one step, so the last step cannot
			// overshoot. Each step is a fixed fraction of the total delta: a speed of 0.1 takes
			// about 10 fixed steps at any distance. A zero delta snaps on the first step.
			if ((_targetCameraPosition - transform.position).magnitude <= _deltaMovementVector.magnitude * cameraCenterSpeed)
			{
				transform.position = _targetCameraPosition;
				// Returns to the state saved by CenterBoardPosition, using the controller found on
				// Camera.main.
				Camera.main.GetComponent<CameraController>().ChangeState(_previousCameraState);
			}
			else
			{
				transform.position += _deltaMovementVector * cameraCenterSpeed;
			}
		}

		#endregion

		//!Centers the board camera
		/*!
		 * \param targetPositionOnBoard the position on the board which needs to be center
		 * \param previousState State we transitioned from
		 * 
		 * Indetifies the position on the screen we need to be looking at in 3D space (Perspective technique). Then calculates the difference between the world positions which we need to pan the camera to. Then pans the camera in the state's OnFixedUpdateState()
		 */
		public void CenterBoardPosition(Vector3 targetPositionOnBoard, CameraState previousState)
		{
			// Viewport (0.5, 0.5) is the screen centre, so this finds the board point currently
			// shown in the middle.
			Ray currentScreenPoint = attachedCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
			Vector3 previousPositionOnBoard;
			cameraInputHandler.Raycast(currentScreenPoint, out previousPositionOnBoard);

			_deltaMovementVector = targetPositionOnBoard - previousPositionOnBoard;
			// Shifting the camera by the same offset as the board points, without rotating it,
			// brings the target point to the screen centre.
			_targetCameraPosition = transform.position + _deltaMovementVector;
			_previousCameraState = previousState;
		}
	}
}
