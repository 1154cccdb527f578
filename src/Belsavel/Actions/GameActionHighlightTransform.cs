/*
 * Puts an arrow above a transform for a set time and removes it on undo. Execute parents a new
 * arrow object to the target, so it moves with it, and schedules its destruction after the
 * duration. BouncingArrow, added to that object, bobs it up from its resting local position when
 * bounce is on.
 */
using UnityEngine;

namespace Belsavel.Actions
{
	public class GameActionHighlightTransform : IGameAction
	{
		private const float kArrowHeight = 2.0f;

		private Transform _transform;
		private bool _bounce;
		private float _duration;
		private GameObject _arrow;

		public GameActionHighlightTransform(Transform transform, bool bounce, float duration)
		{
			_transform = transform;
			_bounce = bounce;
			_duration = duration;
		}

		public void Execute()
		{
			if (_transform == null)
			{
				return;
			}

			// Clears an arrow left by an earlier run, so repeated runs track at most one arrow.
			Undo();
			_arrow = new GameObject("HighlightArrow");
			_arrow.transform.SetParent(_transform, false);
			_arrow.transform.localPosition = Vector3.up * kArrowHeight;
			_arrow.AddComponent<BouncingArrow>().bounce = _bounce;
			Object.Destroy(_arrow, _duration);
		}

		public void Undo()
		{
			if (_arrow != null)
			{
				Object.Destroy(_arrow);
				_arrow = null;
			}
		}
	}

	public class BouncingArrow : MonoBehaviour
	{
		private const float kBounceHeight = 0.5f;
		private const float kBounceSpeed = 4.0f;

		public bool bounce;

		private Vector3 _restPosition;

		void Start()
		{
			_restPosition = transform.localPosition;
		}

		void Update()
		{
			if (bounce)
			{
				// The absolute sine keeps the arrow at or above its rest point, rising up to 0.5
				// units and returning about every 0.79 seconds (pi divided by 4).
				transform.localPosition = _restPosition + Vector3.up * Mathf.Abs(Mathf.Sin(Time.time * kBounceSpeed)) * kBounceHeight;
			}
		}
	}
}
