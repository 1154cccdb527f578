/*
 * Flies its GameObject along a quadratic Bezier curve to a target over a set time, advancing in
 * Update after StartAnimation. The control point is chosen randomly around the midpoint so each
 * firework arcs differently. Scale follows z, and the flight ends when the object is within 0.001
 * of the target.
 */
using UnityEngine;

namespace Belsavel.Game {
	public class AnimationFirework : MonoBehaviour {
		bool _animating;
		float _animationDuration;
		Vector3 _startPosition;
		Vector3 _endPosition;
		Vector3 _controlPoint;
		float _distance;
		float _endTime;
		float _bezierParameter;

		void Update () {
			if (!_animating) {
				return;
			}
			CurveTowardsDestination();
		}
		void CurveTowardsDestination() {
			// The control point is picked while the parameter is still 0. The offset is up to 0.45
			// times the distance in x and between -1 and -1.5 times the distance in z, rotated
			// about z by a whole-degree angle from 0 to 359.
			if (_bezierParameter == 0.0f) {
				_distance = Vector3.Distance(_startPosition, _endPosition);
				var midPoint = Vector3.Lerp(_startPosition, _endPosition, 0.5f);
				var normalizedOffset = new Vector3(Random.Range(0.0f, _distance* 0.45f), 0.0f, Random.Range(-_distance, -_distance * 1.5f));
				Quaternion randomAngle = Quaternion.Euler(0.0f, 0.0f, Random.Range(0, 360));
				_controlPoint = midPoint + randomAngle * normalizedOffset;
			}
			// Clamped to 1, so the object ends exactly on the curve's end. With a duration of 2,
			// half a second in gives 1 - 1.5/2 = 0.25.
			_bezierParameter = Mathf.Min(1.0f, 1.0f - ((_endTime - Time.time) / _animationDuration));
			Vector3 destination = Bezier.GetPoint(_startPosition, _controlPoint, _endPosition, _bezierParameter);
			gameObject.transform.position = destination;
			// Negative z enlarges the object: with a distance of 4 and z = -2 the scale is 1.5.
			float staticScale = (1.0f - (gameObject.transform.position.z / _distance));
			gameObject.transform.localScale = new Vector3(staticScale, staticScale, 1.0f);
			if (Vector3.Distance(gameObject.transform.position,_endPosition) < 0.001f) {
				gameObject.transform.position = _endPosition;
				_animating = false;
			}
		}
		public int RandomSign() {
			return (Random.Range(0, 2) * 2) - 1;
		}

		/// <summary>
		/// The path rotation keeps only z and w, then turns a further 45 degrees about z.
		/// </summary>
		public Quaternion Rotation() {
			Vector3 direction = (Bezier.GetFirstDerivative(_startPosition, _controlPoint, _endPosition, _bezierParameter) - new Vector3(1.0f,1.0f,0.0f));
			Quaternion angle = Quaternion.Euler(0.0f, 0.0f, 45.0f);
			Quaternion lookRotation = Quaternion.LookRotation(-1*direction, Vector3.forward);
			lookRotation.x = 0;
			lookRotation.y = 0;
			return lookRotation * angle;
		}

		public void StartAnimation(Vector3 endPosition, float animationDuration) {
			_animating = true;
			_startPosition = gameObject.transform.position;
			_endPosition = endPosition;
			_animationDuration = animationDuration;
			_endTime = Time.time + _animationDuration;
		}
	}
}
