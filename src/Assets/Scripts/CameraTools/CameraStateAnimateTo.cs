using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;

namespace Belsavel.CameraTools
{	
	//!Responsible for panning and zooming the camera to a 3D position in a scene
	public class CameraStateAnimateTo : CameraStateBehaviour
	{
		private Vector3 _cameraCachePosition;
		private TweenController _cachedController;
		private TweenTranslationPoints _cachedTranslations;
		private OnAnimationComplete _callback;
		public AnimationCurve TranslationCurve = AnimationCurve.Linear(0, 0, 1, 1);
		
		[Range(0.001f, 10.0f)]
		public float AnimationDuration = 1.0f;
		
		#region Setters and Getters
		public Vector3 CameraCachePosition
		{
			get { return _cameraCachePosition; }
		}
			
		public bool HasReachedDestination
		{
			// Unity's Vector3 equality only tolerates tiny differences, so this is true only once
			// the tween has actually placed the camera on the target.
			get { return _cachedTranslations.TargetLocalPosition == transform.position; }
		}
		#endregion
		
		public delegate void OnAnimationComplete();
		
		#region CameraStateBehaviour
		public override CameraState GetStateID()
		{
			return CameraState.AnimateToPosition;
		}
		
		public override void OnEnterState()
		{
			// The tween components are created on entry and destroyed on exit, so
			// PlayAnimationToPosition needs this state to be active.
			_cachedController = gameObject.GetOrAddComponent<TweenController>();
			_cachedTranslations = gameObject.GetOrAddComponent<TweenTranslationPoints>();
			// Start and target are both set to the current position, so HasReachedDestination is
			// true until an animation is played.
			_cachedTranslations.StartLocalPosition = transform.position;
			_cachedTranslations.TargetLocalPosition = transform.position;
			_cameraCachePosition = gameObject.transform.position;
		}
		
		public override void OnExitState()
		{
			Destroy(_cachedController);
			Destroy(_cachedTranslations);
		}
		
		public override void OnFixedUpdateState()
		{
		}
		
		#endregion
		
		//! Plays the animation from startingPos to targetPos
		/*!
		 * \param startingPos Starting world position of the camera in cartesian space
		 * \param targetPos Destination world position of the camera in cartesian space
		 */
		public void PlayAnimationToPosition(Vector3 startingPos, Vector3 targetPos)
		{
			PlayAnimationToPosition(startingPos, targetPos, null);
		}
		
		//! A callback variation for the play animation with two arguments
		/*!
		 * \param callback Called when the animation completes playback
		 */
		public void PlayAnimationToPosition(Vector3 startingPos, Vector3 targetPos, OnAnimationComplete callback)
		{
			_cachedController.DurationInSeconds = AnimationDuration;
			_cachedTranslations.TranslationCurve = TranslationCurve;
			_cachedTranslations.StartLocalPosition = startingPos;
			_cachedTranslations.TargetLocalPosition = targetPos;
			// The callback is kept in a field that the lambda reads on completion. A second call
			// before the tween finishes replaces the first callback.
			_callback = callback;
			
			_cachedController.PlayOneShot(new TweenController.OnTweenComplete(() => {
				if(_callback != null)
					_callback();
			}));
		}
	}
}
