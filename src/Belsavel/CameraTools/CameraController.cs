using UnityEngine;

namespace Belsavel.CameraTools
{
	public class CameraController : MonoBehaviour
	{
		public CameraStateBehaviour startingState;

		CameraStateBehaviour _currentState;

		void Awake()
		{
			if (startingState == null)
			{
				startingState = GetComponent<CameraStateBehaviour>();
			}
			_currentState = startingState;
			if (_currentState != null)
			{
				_currentState.OnEnterState();
			}
		}

		void FixedUpdate()
		{
			if (_currentState != null)
			{
				_currentState.OnFixedUpdateState();
			}
		}

		public CameraStateBehaviour GetStartingState()
		{
			return startingState;
		}

		public CameraStateBehaviour GetCurrentState()
		{
			return _currentState;
		}

		public void ChangeState(CameraStateBehaviour.CameraState state)
		{
			foreach (CameraStateBehaviour cameraState in GetComponents<CameraStateBehaviour>())
			{
				if (cameraState.GetStateID() != state)
				{
					continue;
				}
				if (_currentState != null)
				{
					_currentState.OnExitState();
				}
				_currentState = cameraState;
				_currentState.OnEnterState();
				return;
			}
		}
	}
}
