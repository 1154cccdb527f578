/*
 * Moves its GameObject in a straight line to a target while lifting it on a parabolic arc and
 * scaling it up with the lift. If asked, it also spins the object one full turn in a random
 * direction. When time runs out, Update snaps the object to the target and resets its scale to one
 * and its rotation to identity.
 */
using System;
using UnityEngine;

namespace Belsavel.Game {
  public class AnimationJump : MonoBehaviour
  {
    private float _animationDuration;
    private bool _animating;
    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private Vector3 _controlPoint;
    private float _endTime;
    private float _startTime;

    private float _jumpHeight = 0f;
    private int _rotationCount = 0;

    void Update() {
      if (!_animating) { return; }

      if (Time.time < _endTime) {
        JumpTowardsDestination();
      } else {
        this.gameObject.transform.position = _endPosition;
        this.gameObject.transform.localScale = Vector3.one;
        this.gameObject.transform.localRotation = Quaternion.identity;
        _animating = false;
      }
    }

    private void JumpTowardsDestination() {
      float t = (Time.time - _startTime) / _animationDuration;
      Vector3 newPosition = (_startPosition * (1 - t)) + (_endPosition * (t));
      // The lift is zero at t 0 and t 1 and peaks at the jump height at t 0.5. With a height of
      // 0.5, the object is 0.5 higher and at scale 1.5 at that point.
      float jumpAmount = (1 - ((2 * t - 1) * (2 * t - 1))) * _jumpHeight;
      newPosition.y += jumpAmount;
      Vector3 newScale = Vector3.one * (1.0f + jumpAmount);

      this.gameObject.transform.localScale = newScale;
      this.gameObject.transform.position = newPosition;

      if (_rotationCount != 0) {
        this.gameObject.transform.rotation =
          Quaternion.Euler(new Vector3(0, 0, t * 360.0f * _rotationCount));
      }
    }

    public void StartAnimation(
        Vector3 endPosition, float animationDuration, bool rotate, float jumpHeight) {
      _animating = true;
      _startPosition = this.gameObject.transform.position;
      _endPosition =  endPosition;
      _animationDuration = animationDuration;
      _endTime = Time.time + animationDuration;
      _startTime = Time.time;
      _jumpHeight = jumpHeight;

      if (!rotate) {
        _rotationCount = 0;
      } else {
        _rotationCount = 1;
        // Random.Range with integer bounds excludes the upper bound, so this picks 0 or 1 and
        // reverses the spin half the time.
        if (UnityEngine.Random.Range(0, 2) == 0) {
          _rotationCount = _rotationCount * -1;
        }
      }
    }
  }
}
