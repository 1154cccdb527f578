/*
 * Tutorial action that stays unfinished until every view found through the action's game object
 * info has been dismissed. LoadFromMessage builds that info, so it must run before
 * OnActionStarted. Starting subscribes to each ViewShowHideHelper, and each dismiss notification
 * removes its view from the list until none remain.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Core.Threading;
using Belsavel.UI;
using UnityEngine;

namespace Belsavel.Tutorials.Actions
{
  public class TutorialActionWaitOnViewDismiss : TutorialAction, IViewEventSubscriber, IViewDismissSubscriber
  {
    private TutorialActionGameObjectInfo _gameObjectInfo;
    /// <summary>
    /// Set once the subscribed list empties and cleared only when the action starts again.
    /// </summary>
    private bool _viewsDismissed;
    private List<ViewShowHideHelper> _subscribedViews;

    public TutorialActionWaitOnViewDismiss() : base() {}

    public override void OnActionStarted()
    {
      _viewsDismissed = false;
      _subscribedViews = new List<ViewShowHideHelper>();
      foreach(var viewComponent in _gameObjectInfo.GetComponentList<ViewShowHideHelper>())
      {
          var viewShowHideHelper = viewComponent as ViewShowHideHelper;
          if(viewShowHideHelper == null)
          {
            continue;
          }
            
          viewShowHideHelper.Subscribe(this);
          _subscribedViews.Add(viewShowHideHelper);
      }

      // If no helpers were found, the list is already empty and the action counts as done at once.
      UpdateActionStatus();
    }

    public override void OnActionEnded()
    {
      for(var i=0; i < _subscribedViews.Count; ++i)
      {
        _subscribedViews[i].Unsubscribe(this);
      }
      _subscribedViews.Clear();
      _subscribedViews = null;
    }

    public override bool IsExitConditionMet()
    {
      return _viewsDismissed;
    }

    public override void LoadFromMessage(TutorialActionMessage message)
    {
      _gameObjectInfo = new TutorialActionGameObjectInfo(message);
      base.LoadFromMessage(message);
    }

    public void OnViewDismiss(GameObject view)
    {
      var viewShowHide = view.GetComponent<ViewShowHideHelper>();
      if(viewShowHide != null)
      {
        viewShowHide.Unsubscribe(this);
        _subscribedViews.Remove(viewShowHide);
      }
      // Example: with two views subscribed, the first dismissal leaves one view and the exit
      // condition stays false; the second empties the list and sets the flag.
      UpdateActionStatus();
    }

    private void UpdateActionStatus()
    {
      if(_subscribedViews.IsEmpty())
      {
          _viewsDismissed = true;
      }
    }
  }
}
