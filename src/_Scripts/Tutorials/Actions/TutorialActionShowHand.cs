/*
 * Shows a hand moving from one named object to another and ends this tutorial step once the
 * target's Button is tapped. LoadFromMessage fills the name list: the first name is the start and
 * the last is the target, so a single name makes both the same object. OnActionStarted makes the
 * first attempt to show the hand. Each later call to IsExitConditionMet retries until both objects
 * exist and the target is active. The tap listener and the hand controller are shared state that
 * OnActionEnded removes and cancels.
 */
using Belsavel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Belsavel.Tutorials.Actions
{
  public class TutorialActionShowHand : TutorialAction
  {
    private const float HandDuration = 1.0f;

    private string[] _names;
    private bool _isStarted;
    private bool _targetTapped;
    private Button _targetButton;
    private TutorialHandViewController _handViewController;

    public TutorialActionShowHand() : base() {}

    public override void OnActionStarted()
    {
      _isStarted = true;
      _targetTapped = false;
      ShowHandIfTargetShown();
    }

    public override void OnActionEnded()
    {
      _isStarted = false;
      if (_targetButton != null)
      {
        _targetButton.onClick.RemoveListener(HandleTargetTapped);
        _targetButton = null;
      }
      if (_handViewController != null)
      {
        _handViewController.Cancel();
        _handViewController = null;
      }
    }

    public override bool IsExitConditionMet()
    {
      if (_isStarted && !_targetTapped)
      {
        ShowHandIfTargetShown();
      }
      return _targetTapped;
    }

    public override void LoadFromMessage(TutorialActionMessage message)
    {
      // With no names, the list is empty and ShowHandIfTargetShown returns at once on every call.
      _names = message.gameObjectInfo != null && message.gameObjectInfo.names != null ? message.gameObjectInfo.names : new string[0];
      base.LoadFromMessage(message);
    }

    private void ShowHandIfTargetShown()
    {
      if (_targetButton != null || _names.Length == 0)
      {
        return;
      }
      // A hand whose view is not shown yet is left alone. A shown hand with no Button hooked up is
      // cancelled and built again on each retry, because _targetButton stays null when the target
      // has no Button.
      if (_handViewController != null)
      {
        if (!_handViewController.IsViewShown)
        {
          return;
        }
        _handViewController.Cancel();
        _handViewController = null;
      }

      GameObject target = GameObject.Find(_names[_names.Length - 1]);
      GameObject start = GameObject.Find(_names[0]);
      if (target == null || start == null || !target.activeInHierarchy)
      {
        return;
      }

      _targetButton = target.GetComponent<Button>();
      if (_targetButton != null)
      {
        _targetButton.onClick.AddListener(HandleTargetTapped);
      }
      _handViewController = new TutorialHandViewController(start.transform, target.transform, HandDuration);
      TutorialHandViewController.Present(_handViewController);
    }

    private void HandleTargetTapped()
    {
      _targetTapped = true;
    }
  }
}
