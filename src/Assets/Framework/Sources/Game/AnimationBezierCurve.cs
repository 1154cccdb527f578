/*
 * Moves its GameObject along a quadratic or cubic Bezier curve to a target over a set time, can
 * rotate it about z, and calls a callback on arrival. StartAnimation records the target and
 * timing. Update waits out the delay, then fixes the start point and control points on the first
 * active frame, and after that places the object at the curve point for the elapsed fraction.
 */
using System;
using UnityEngine;

namespace Belsavel.Game {
  public class AnimationBezierCurve : MonoBehaviour
  {
    private float _animationDuration;
    private bool _animating;
    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private Vector3 _controlPoint;
    private Vector3 _controlPoint2;
    private float _endTime;
    private float _bezierParameter;

    private float _arcOffsetRange = 3f;
    private float _rotation;
    private float _curveFactor;
    private int _numberOfControlPoints = 3;
    private Action _callback;
    private float _delay;
    private float _startTime;

    static float ROTATION_SIGMOID_WEIGHT = 0.5f;

    void Update() {
      if (!_animating || ((Time.time - _startTime) < _delay)) { return; }

      CurveTowardsDestination();
    }

    private void CurveTowardsDestination() {

      // A parameter of zero marks the first active frame, so the start point is the object's
      // position after the delay. The cubic curve offsets the start and end horizontally by the
      // curve factor, while the quadratic curve uses the midpoint moved by a random amount of up
      // to 3 units in x and y.
      if (_bezierParameter == 0) {
        _startPosition = this.gameObject.transform.position;

        if (_numberOfControlPoints == 4) {
          _controlPoint = new Vector3(_startPosition.x + _curveFactor, _startPosition.y);
          _controlPoint2 = new Vector3(_endPosition.x + _curveFactor, _endPosition.y);
        } else {
          _controlPoint = Vector3.Lerp(_startPosition, _endPosition, 0.5f);
          _controlPoint +=
              new Vector3(
                  UnityEngine.Random.Range(-_arcOffsetRange, _arcOffsetRange),
                  UnityEngine.Random.Range(-_arcOffsetRange, _arcOffsetRange), 0f);
        }
      }

      // Example: a start at time 10 with delay 1 and duration 2 gives an end time of 13, so at
      // time 12 the parameter is 1 - 1/2 = 0.5.
      _bezierParameter = Mathf.Min(1f, 1f - (_endTime - Time.time) / _animationDuration);

      // Half of the angle follows a logistic curve centred at 0.5 and half grows linearly. With
      // rotation 360, t 0.5 gives 180 degrees and t 1 gives about 359.6 degrees.
      if (_rotation != 0) {
        float sigmoidParameter =
            1f / (1f + Mathf.Exp(-(_bezierParameter * 12f - 6f)));
        float sigmoidPart = ROTATION_SIGMOID_WEIGHT * sigmoidParameter * _rotation;
        float linearPart = (1 - ROTATION_SIGMOID_WEIGHT) * _bezierParameter * _rotation;

        this.gameObject.transform.rotation =
            Quaternion.Euler(0, 0, sigmoidPart + linearPart);
      }

      // choose between 4 or 3 point bezier curve
      if (_numberOfControlPoints == 4) {
        this.gameObject.transform.position =
            Belsavel.Game.Bezier.GetPoint(
                _startPosition, _controlPoint, _controlPoint2, _endPosition,
                _bezierParameter);
      } else {
        this.gameObject.transform.position =
            Belsavel.Game.Bezier.GetPoint(
                _startPosition, _controlPoint, _endPosition, _bezierParameter);
      }

      // Arrival is detected by distance rather than by the parameter reaching 1. The position is
      // snapped to the end before the callback runs.
      if (Vector3.Distance(this.gameObject.transform.position, _endPosition) < 0.001f) {
        this.gameObject.transform.position = _endPosition;
        this._animating = false;
        if(_callback != null) {
          _callback();
        }
      }
    }

    public void StartAnimation(
        Vector3 endPosition, float animationDuration, float delay = 0,
        Action callback = null) {
      _animating = true;
      _bezierParameter = 0f;
      _endPosition = endPosition;
      _animationDuration = animationDuration;
      _startTime = Time.time;
      _endTime = _startTime + delay + animationDuration;
      _callback = callback;
      _delay = delay;
    }

    /// <summary>
    /// The curve factor, rotation and control-point count persist, so later calls of the other
    /// overload reuse them. Any count other than 4 selects the quadratic curve.
    /// </summary>
    public void StartAnimation(
        Vector3 endPosition, float animationDuration, float curveFactor,
        int numberOfControlPoints, float rotation) {

      _curveFactor = curveFactor;
      _rotation = rotation;
      _numberOfControlPoints = numberOfControlPoints;

      this.StartAnimation(endPosition, animationDuration, 0f, null);
    }
  }
}
