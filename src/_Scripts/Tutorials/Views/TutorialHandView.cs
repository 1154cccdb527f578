/*
 * Popup content that animates a pointing hand from a start position to a target position. Awake
 * fetches or adds the tween, translation, canvas group and show/hide helper components, and
 * subscribes to the view's show-begin notification. Configure resets the tween, hides the hand and
 * starts playback at once if the object is active; otherwise OnViewShowBegin starts it when the
 * popup begins to show. Each playback waits for the delay, reveals the hand, plays the tween once
 * and then calls the configured callback.
 */
using UnityEngine;
using System;
using System.Collections;
using Belsavel.Core;
using Belsavel.UI;

namespace Belsavel.UI
{
  public class TutorialHandViewConfig
  {
    public Vector3 startPosition;
    public Vector3 targetPosition;
    /// <summary>
    /// Both values are in seconds: duration goes to the tween controller and delay to
    /// WaitForSeconds.
    /// </summary>
    public float duration = 0;
    public float delay = 0;
    public Action completionCallback;
  }

  [RequireComponent(typeof(Popup))]
  public class TutorialHandView : MonoBehaviour, IConfigurable<TutorialHandViewConfig>, IViewEventSubscriber, IViewShowBeginSubscriber
  {
    private TweenController _tweenController;
    private TweenRectTranslationPoints _tweenRectTranslationPoints;
    private CanvasGroup _canvasGroup;

    private Action _completionCallback;
    private float _delay;

    void Awake()
    {
      _tweenController = this.GetOrAddComponent<TweenController>();
      _tweenRectTranslationPoints = this.GetOrAddComponent<TweenRectTranslationPoints>();
      _canvasGroup = this.GetOrAddComponent<CanvasGroup>();

      var viewShowHideHelper = this.GetOrAddComponent<ViewShowHideHelper>();
      viewShowHideHelper.Subscribe(this);
    }

    void OnDestroy()
    {
      this.GetComponent<ViewShowHideHelper>().Unsubscribe(this);
    }

    public void Configure(TutorialHandViewConfig config)
    {
      // Set the positions
      transform.localPosition = config.startPosition;
      _tweenRectTranslationPoints.StartLocalPosition = config.startPosition;
      _tweenRectTranslationPoints.TargetLocalPosition = config.targetPosition;

      // Setup the animation
      _tweenController.ResetController();
      _tweenController.DurationInSeconds = config.duration;
      _delay = config.delay;
      _completionCallback = config.completionCallback;

      // Hide the object
      _canvasGroup.alpha = 0.0f;
      
      // A coroutine cannot start on an inactive object, so in that case playback waits for the
      // show-begin notification.
      if (gameObject.activeInHierarchy)
      {
        StartCoroutine(PlayAfterDelay(_delay));
      }

    }

    public void OnViewShowBegin(GameObject view)
    {
      StartCoroutine(PlayAfterDelay(_delay));
    }

    public void Cancel()
    {
      // Prevent the callback from firing
      _completionCallback = null;

      // Stop playing the animation
      StopAllCoroutines();

      // Hide the hand
      GetComponent<Popup>().Hide();
    }

    public IEnumerator PlayAfterDelay(float delay)
    {
      yield return new WaitForSeconds(delay);

      _canvasGroup.alpha = 1.0f;
      _tweenController.PlayOneShot(() =>
      {
        OnAnimationComplete();
      });
    }

    /// <summary>
    /// After Cancel the callback is null, so nothing follows the tween.
    /// </summary>
    private void OnAnimationComplete()
    {
      if (_completionCallback != null)
      {
        _completionCallback();
      }
    }
  }
}
