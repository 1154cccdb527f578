/*
 * Tutorial action that keeps no state beyond the names loaded from its message. Its exit condition
 * polls the scene on each check and is met only when every named GameObject exists and its
 * ViewShowHideHelper is idle; an empty name list counts as met at once.
 */
using Belsavel.Core.Protobuf;
using Belsavel.Core.Threading;
using Belsavel.UI;
using UnityEngine;

namespace Belsavel.Tutorials.Actions
{
  public class TutorialActionWaitOnViewShown : TutorialAction
  {
    private TutorialActionGameObjectInfoMessage _gameObjectInfoMessage;

    public TutorialActionWaitOnViewShown() : base() {}

    public override void OnActionStarted() {}
    public override void OnActionEnded() {}

    public override bool IsExitConditionMet()
    {
      for(int i = 0; i < _gameObjectInfoMessage.names.Length; ++i)
      {
        var message = _gameObjectInfoMessage.names[i];

        GameObject gameObject = GameObject.Find(message);
        // GameObject.Find returns only active objects, so an inactive or absent view keeps the
        // action waiting.
        if (gameObject == null)
        {
          return false;
        }

        var showHideHelper = gameObject.GetComponent<ViewShowHideHelper>();
        if (showHideHelper == null)
        {
          // A named object without the helper is logged and ends the wait at once, without
          // checking the remaining names.
          Debug.LogError("Error, GameObject: " + gameObject.name + " does not have a ViewShowHideHelper component.");
          return true;
        }

        if(showHideHelper.CurrentState != ViewShowHideHelper.ViewState.ViewStateIdle)
        {
          return false;
        }
      }

      return true;
    }

    public override void LoadFromMessage(TutorialActionMessage message)
    {
      _gameObjectInfoMessage = message.gameObjectInfo;
      base.LoadFromMessage(message);
    }
  }
}
