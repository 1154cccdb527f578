/*
 * Shakes a target object for a fixed duration through AnimationShake, which lives on a separate
 * Earthquake object. StartAnimation starts the shake and a coroutine. After the same duration,
 * that coroutine marks completion for ShouldDestroy and hands the target, not this object, to the
 * optional done callback.
 */
using System.Collections;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Game
{
	public class BoardAnimationShake : MonoBehaviour, IBoardAnimation
	{
		private bool _animationComplete;
		private GameObject _targetGameObject;
		private float _animationDuration;
		private AnimationShake _animation;
		private float _magnitude;
		private System.Action<GameObject> _animationDoneCallback;
	
		public static BoardAnimationShake MakeObject(GameObject targetGameObject, float duration, float magnitude,
		                                          	  System.Action<GameObject> animationDoneCallback = null)
		{
			var newObject = new GameObject ("Earthquake");
			newObject.AddComponent<BoardAnimationShake>();
			newObject.AddComponent<AnimationShake> ();
			
			var script = newObject.GetComponent<BoardAnimationShake>();
			script._targetGameObject = targetGameObject;
			script._animation = newObject.GetComponent<AnimationShake>();
			script._animationDuration = duration;
			script._magnitude = magnitude;
			script._animationDoneCallback = animationDoneCallback;
			return script;
		}
		
		public bool ShouldDestroy()
		{
			if (!_animationComplete) {
				return false;
			} else {
				return true;
			}		
		}

		public void StartAnimation()
		{
			_animationComplete = false;
			_animation.StartAnimation (_targetGameObject, _animationDuration, _magnitude);

			StartCoroutine (WaitAnimation ());
		}
		
		private IEnumerator WaitAnimation()
		{
			// Completion is timed by this wait, not read from AnimationShake, so both must use the
			// same duration.
			yield return new WaitForSeconds(_animationDuration);
			_animationComplete = true;
			if (_animationDoneCallback != null) {
				_animationDoneCallback(_targetGameObject);
			}
		}

		public void Destroy()
		{
			Destroy (gameObject);
		}
	}
}
