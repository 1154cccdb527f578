using UnityEngine;

namespace Belsavel.CameraTools
{
	//!Abstract class used to implement custom camera behaviours. Each state is derived from this class and changes specific behaviours of the camera when a state is entered
	public abstract class CameraStateBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Each state returns one of these from GetStateID. CameraStateFreeMotion and
		/// CameraStateLocomotionPlane both report PlaneLocomotion.
		/// </summary>
		public enum CameraState
		{
			PlaneLocomotion = 0,
			AnimateToPosition = 1,
			CenterPosition = 2,
			DragScroll = 3,
			FocusZoom = 4,
		}

		public CameraState StateID
		{
			get {return GetStateID();}
		}
		public abstract CameraState GetStateID();
		public abstract void OnEnterState();
		public abstract void OnExitState();

		/// <summary>
		/// The states here do all of their camera movement in this step rather than in the input
		/// callbacks.
		/// </summary>
		public abstract void OnFixedUpdateState();

		//! See CameraController#MoveCameraTarget
		public virtual void MoveCameraTarget(Vector3 deltaMovementVector){}
		//! See CameraController#UpdateTouchPosition
		public virtual void UpdateTouchPosition (Vector2 touchPosition) {}
		//! See CameraController#ZoomCameraTarget
		public virtual void ZoomCameraTarget (float deltaMagnitudeDiff, Vector2 zoomCenter) {}
		//! See CameraController#HandleEndMovment
		public virtual void HandleEndMovment () { }
	}
}
