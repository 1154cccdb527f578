/*
 * Bobs a target GameObject up and down around the position it had at the start, with swings set by
 * the magnitude, then restores that position when the time ends.
 */
using UnityEngine;

namespace Belsavel.Game {
  public class AnimationShake : MonoBehaviour
  {
    private float _animationDuration;
    private float _magnitude;
    private bool _animating;
    private float _endTime;
    private float _startTime;
    private Vector3 _orgPosition;
    private GameObject _targetGameObject;

    void Update() {
      if (!_animating) { return; }

      if (Time.time < _endTime) {
        Shake();
      } else {
        _targetGameObject.transform.position = _orgPosition;
        _animating = false;
      }
    }

    private void Shake() {
      // t falls from the magnitude to zero over the animation. With magnitude 1, the halfway point
      // gives t 0.5 and an offset of -(0.5)(cos 2π)(0.5) = -0.25.
      float t = (1 - (Time.time - _startTime) / _animationDuration) * _magnitude;
      float oscillatingPosition = -(1 - t) * Mathf.Cos(t * Mathf.PI * 4) * t;

      _targetGameObject.transform.position =
        new Vector3(_orgPosition.x,
                    _orgPosition.y + oscillatingPosition, _orgPosition.z);
    }

    public void StartAnimation(
        GameObject targetGameObject, float animationDuration, float magnitude) {
      _animating = true;
      _animationDuration = animationDuration;
      _startTime = Time.time;
      _endTime = _startTime + animationDuration;
      _magnitude = magnitude;
      _targetGameObject = targetGameObject;
      _orgPosition = _targetGameObject.transform.position;
    }
  }
}
