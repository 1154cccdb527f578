using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.CameraTools
{
	//!Keeps the camera states found on the camera and forwards the camera input to the current one
	[RequireComponent(typeof(Camera))]
	public class CameraController : MonoBehaviour
	{
		public CameraStateBehaviour.CameraState startingState = CameraStateBehaviour.CameraState.PlaneLocomotion;

		Dictionary<CameraStateBehaviour.CameraState, CameraStateBehaviour> _states;
		CameraStateBehaviour _currentState;

		#region MonoBehaviour

		void Start()
		{
			if (_currentState == null)
			{
				ChangeState(startingState);
			}
		}

		void FixedUpdate()
		{
			if (_currentState != null)
			{
				_currentState.OnFixedUpdateState();
			}
		}

		#endregion

		Dictionary<CameraStateBehaviour.CameraState, CameraStateBehaviour> States
		{
			get
			{
				if (_states == null)
				{
					_states = new Dictionary<CameraStateBehaviour.CameraState, CameraStateBehaviour>();
					foreach (CameraStateBehaviour state in GetComponents<CameraStateBehaviour>())
					{
						if (!_states.ContainsKey(state.StateID))
						{
							_states.Add(state.StateID, state);
						}
					}
				}
				return _states;
			}
		}

		public CameraStateBehaviour GetState(CameraStateBehaviour.CameraState stateID)
		{
			CameraStateBehaviour state = null;
			States.TryGetValue(stateID, out state);
			return state;
		}

		public CameraStateBehaviour GetStartingState()
		{
			return GetState(startingState);
		}

		public CameraStateBehaviour GetCurrentState()
		{
			if (_currentState == null)
			{
				return GetStartingState();
			}
			return _currentState;
		}

		public void ChangeState(CameraStateBehaviour.CameraState stateID)
		{
			CameraStateBehaviour nextState = GetState(stateID);
			if (nextState == null)
			{
				Debug.LogError("CameraController: no camera state " + stateID);
				return;
			}

			if (_currentState != null)
			{
				_currentState.OnExitState();
			}
			_currentState = nextState;
			_currentState.OnEnterState();
		}

		//! Moves the camera target by a world space vector
		public void MoveCameraTarget(Vector3 deltaMovementVector)
		{
			GetCurrentState().MoveCameraTarget(deltaMovementVector);
		}

		//! Tells the current state where the touch is on the screen
		public void UpdateTouchPosition(Vector2 touchPosition)
		{
			GetCurrentState().UpdateTouchPosition(touchPosition);
		}

		//! Zooms the camera by the change of the pinch distance around a screen point
		public void ZoomCameraTarget(float deltaMagnitudeDiff, Vector2 zoomCenter)
		{
			GetCurrentState().ZoomCameraTarget(deltaMagnitudeDiff, zoomCenter);
		}

		//! Ends a pan or a zoom
		public void HandleEndMovment()
		{
			GetCurrentState().HandleEndMovment();
		}
	}
}
