/*
 * Gives its GameObject a squash-and-stretch wobble for a set time, widening x by as much as it
 * shrinks y, and resets the scale to one at the end.
 */
using UnityEngine;

namespace Belsavel.Game {
  public class AnimationSqueeze : MonoBehaviour
  {
    private float _animationDuration;
    private bool _animating;
    private float _endTime;

    void Update() {
      if (!_animating) { return; }

      if (Time.time < _endTime) {
        Squeeze();
      } else {
        this.gameObject.transform.localScale = Vector3.one;
        _animating = false;
      }
    }

    private void Squeeze() {
      // t counts down from 1 to 0. At t 0.5 the squash is 0.25, which gives a scale of (1.25,
      // 0.75, 1).
      float t = (_endTime - Time.time) / _animationDuration;
      Vector3 newScale = Vector3.one;
      float squashAmount = (1 - t) * Mathf.Cos(t * Mathf.PI * 4) * t;
      newScale.y -= squashAmount;
      newScale.x += squashAmount;

      this.gameObject.transform.localScale = newScale;
    }

    public void StartAnimation(float animationDuration) {
      _animating = true;
      _animationDuration = animationDuration;
      _endTime = Time.time + animationDuration;
    }
  }
}
