/*
 * Flies its GameObject along a cubic Bezier curve from its current position to a target, advancing
 * each frame while animating. StartAnimation must be called to begin, and it randomly picks one of
 * two control-point layouts. Each frame sets the position, then a scale that grows with z and
 * mirrors X when moving left. Progress, scale, flight state and a rotation along the path are
 * exposed for callers.
 */
using UnityEngine;

namespace Belsavel.Game {
	public class AnimationCritter : MonoBehaviour {
		float _timeParameter = 0.0f;
		Vector3 _startPosition;
		Vector3 _endPosition;
		Vector3 _startControlPoint;
		Vector3 _endControlPoint;
		float _anticipationDuration;
		float _animationDuration;
		float _distance;
		float _endTime;
		Vector3 _scale = Vector3.one;
		Vector3 _position = Vector3.zero;
		bool _flying = false;
		bool _animating = false;

		public float TimeParameter {
			get { return _timeParameter; }
		}
		public Vector3 Scale {
			get { return _scale; }
		}
		public bool IsFlying {
			get { return _flying; }
		}
		public bool IsAnimating {
			get { return _animating; }
		}
		void Update() {
			if (!_animating) {
				return;
			}
			CurveTowardsDestination();
		}

		void CurveTowardsDestination() {
			//Avoid division by zero.
			if (_distance == 0.0f) {
				return;
			}
			// _endTime includes the anticipation time, so the parameter starts negative. With
			// anticipation 0.5 and duration 1 it is -0.5 at the start, 0 after 0.5 s and 1 at the
			// end. It is not clamped to 1.
			_timeParameter = 1.0f - ((_endTime - Time.time) / _animationDuration);
			_flying = true;
			Vector3 destination = Bezier.GetPoint(_startPosition, _startControlPoint, _endControlPoint, _endPosition, _timeParameter);
			_position = destination;
			// This compares the transform's position from before this frame's move, so stopping is
			// detected one frame after arrival.
			if (Vector3.Distance(gameObject.transform.position, _endPosition) < 0.001f) {
				_position = _endPosition;
				_animating = false;
			}
			gameObject.transform.position = _position;
			// With a distance of 4 and z = 1 the scale is 1.25. A negative X scale mirrors the
			// object when it travels toward smaller x.
			float staticScale = (1.0f + (gameObject.transform.position.z / _distance));
			float scaleX = (_startPosition.x > _endPosition.x) ? -staticScale : staticScale;
			_scale = new Vector3(scaleX, staticScale, 1.0f);
			gameObject.transform.localScale = _scale;
		}
		public Quaternion PathRotation {
			get {
				// Only the z and w components of the look rotation are kept.
				Vector3 direction = (Bezier.GetFirstDerivative(_startPosition, _startControlPoint, _endControlPoint, _endPosition, _timeParameter) - new Vector3(1.0f,1.0f,0.0f));
				Quaternion lookRotation = Quaternion.LookRotation(-1*direction, Vector3.forward);
				lookRotation.x = 0;
				lookRotation.y = 0;
				return lookRotation;
			}
		}
		Quaternion CritterRotation {
			get {
				return Quaternion.Euler(0.0f, 0.0f, 10.0f * Mathf.Cos((_timeParameter) * 15.0f));
			}
		}
		Quaternion CritterJiggle {
			get {
				return Quaternion.Euler(0.0f, 0.0f, 4.0f * Mathf.Cos((_timeParameter) * 20.0f));
			}
		}
        /// <summary>
        /// Range(0, 2) on ints returns 0 or 1, giving -1 or 1.
        /// </summary>
        int RandomSign() {
            return (UnityEngine.Random.Range(0, 2) * 2) - 1;
        }
		public void StartAnimation(Vector3 endPosition, float animationDuration, float anticipationDuration = 0.0f) {
			_startPosition = gameObject.transform.position;
			_endPosition = endPosition;
			// A distance of 0 makes CurveTowardsDestination return at once every frame, leaving
			// _animating set.
			_distance = Vector3.Distance(_startPosition, _endPosition);
            if (RandomSign() > 0) {
			    _startControlPoint = _startPosition + new Vector3(-2.0f, 0.0f , 1.0f);
				_endControlPoint = _endPosition + new Vector3(2.0f , -2.0f, 1.0f);
			}
			else {
				_startControlPoint = _startPosition + new Vector3(0.0f, 1.0f , 1.0f);
				_endControlPoint = _endPosition + new Vector3(0.0f , -1.0f, 1.0f);
			}
			_anticipationDuration = anticipationDuration;
			_animationDuration = animationDuration;
			_endTime = Time.time + _anticipationDuration + _animationDuration;
			_animating = true;
		}
	}
}
