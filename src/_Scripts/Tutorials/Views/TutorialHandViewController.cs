/*
 * Creates and drives the tutorial hand popup. Positions come straight from the first constructor,
 * or with the second are computed from two transforms once the popup exists. ShowView asks the
 * main view manager for a "TutorialHand" popup and, in the creation callback, configures the hand
 * and shows it. The completion callback handed to the view calls Animate again, so the hand loops
 * until Cancel clears that callback.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;

namespace Belsavel.UI
{
  public class TutorialHandViewController
  {
    private TutorialHandView _view;
    private Vector3? _startPosition;
    private Vector3? _targetPosition;
    private Transform _startTransform;
    private Transform _targetTransform;

    private float _duration;
    private float _delay;

    public TutorialHandViewController(Vector3 startPosition, Vector3 targetPosition, float duration, float delay=0.0f)
    {
      _startPosition = startPosition;
      _targetPosition = targetPosition;
      _duration = duration;
      _delay = delay;
    }

    public TutorialHandViewController(Transform startTransform, Transform targetTransform, float duration, float delay=0.0f)
    {
      _startTransform = startTransform;
      _targetTransform = targetTransform;
      _duration = duration;
      _delay = delay;
    }

    public bool IsViewShown
    {
      get
      {
        return _view != null;
      }
    }

    public static void Present(TutorialHandViewController controller)
    {
      controller.ShowView();
    }

    public void ShowView()
    {
      // Create the View
      ViewManagerRegistry.MainViewManager.Create<Popup>("TutorialHand", (popup) =>
      {
        _view = popup.GetRequiredComponent<TutorialHandView>();

        // Initialize the Hand View
        if (_startPosition == null || _targetPosition == null)
        {
          FindRelatitvePositions(_view, _startTransform, _targetTransform, ref _startPosition, ref _targetPosition);
        }

        Animate();
        popup.Show();
      });
    }

    public void Cancel()
    {
      if (_view != null)
      {
        _view.Cancel();
      }
    }

    private void OnAnimationComplete()
    {
      Animate();
    }

    /// <summary>
    /// Example: a duration of 1 and a delay of 0.5 give repeating cycles of 0.5 s hidden at the
    /// start position, then a 1 s move to the target.
    /// </summary>
    private void Animate()
    {
      _view.Configure(new TutorialHandViewConfig()
      {
        startPosition = _startPosition.Value,
        targetPosition = _targetPosition.Value,
        duration = _duration,
        delay = _delay,
        completionCallback = OnAnimationComplete
      });
    }

    private void FindRelatitvePositions(TutorialHandView flyingObject, Transform a, Transform b, ref Vector3? aPos, ref Vector3? bPos)
    {
      // The hand's scale is set to one for the conversion and restored afterwards, so the hand's
      // own scale does not affect the points; only positions that are still null are filled.
      Vector3 tempScale = flyingObject.transform.localScale;
      flyingObject.transform.localScale = Vector3.one;

      if (aPos == null)
      {
        aPos = flyingObject.transform.InverseTransformPoint(a.position);
      }

      if (bPos == null)
      {
        bPos = flyingObject.transform.InverseTransformPoint(b.position);
      }

      flyingObject.transform.localScale = tempScale;
    }
  }
}
