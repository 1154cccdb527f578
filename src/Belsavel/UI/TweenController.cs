/*
 * Drives every Tween on the same object with a shared progress value between 0 and 1. It either
 * plays back and forth or runs a one-shot that stops at an end and fires a callback. Update
 * advances progress by frame time over the duration. ApplyTweens pushes the value to each Tween
 * whenever progress is set, including at a one-shot's start and at reset.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public class TweenController : MonoBehaviour
	{
		public delegate void OnTweenComplete();

		[SerializeField]
		private float _durationInSeconds = 1.0f;
		[SerializeField]
		private bool _play;

		private float _progress;
		private int _direction = 1;
		private bool _isOneShot;
		private OnTweenComplete _onComplete;

		public float DurationInSeconds
		{
			get { return _durationInSeconds; }
			set { _durationInSeconds = value; }
		}

		// Plays back and forth until set to false
		public bool Play
		{
			get { return _play; }
			set
			{
				_play = value;
				// Setting Play cancels any one-shot, but keeps the current progress and direction.
				_isOneShot = false;
			}
		}

		public void PlayOneShot( OnTweenComplete onComplete = null )
		{
			_progress = 0.0f;
			StartOneShot( 1, onComplete );
		}

		public void PlayOneShotReverse( OnTweenComplete onComplete = null )
		{
			_progress = 1.0f;
			StartOneShot( -1, onComplete );
		}

		public void ResetController()
		{
			_play = false;
			_isOneShot = false;
			_onComplete = null;
			_direction = 1;
			_progress = 0.0f;
			ApplyTweens();
		}

		void Update()
		{
			if( !_play )
			{
				return;
			}

			// For example, with a duration of 2 and a deltaTime of 0.5, the step is 0.25. A
			// duration of zero or less makes the step 1, which reaches the end in one frame.
			float step = _durationInSeconds > 0.0f ? Time.deltaTime / _durationInSeconds : 1.0f;
			_progress = Mathf.Clamp01( _progress + step * _direction );
			ApplyTweens();

			bool reachedEnd = _direction > 0 ? _progress >= 1.0f : _progress <= 0.0f;
			if( !reachedEnd )
			{
				return;
			}

			if( _isOneShot )
			{
				_play = false;
				_isOneShot = false;
				// The callback is cleared before it runs, so it can start another one-shot without
				// that one being wiped.
				var onComplete = _onComplete;
				_onComplete = null;
				if( onComplete != null )
				{
					onComplete();
				}
			}
			else
			{
				// At either end, a looping tween just reverses direction.
				_direction = -_direction;
			}
		}

		private void StartOneShot( int direction, OnTweenComplete onComplete )
		{
			_direction = direction;
			_onComplete = onComplete;
			_isOneShot = true;
			_play = true;
			ApplyTweens();
		}

		private void ApplyTweens()
		{
			foreach( var tween in GetComponents<Tween>() )
			{
				tween.ApplyTween( _progress );
			}
		}
	}
}
