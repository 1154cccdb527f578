/*
 * Component that reports one tutorial's progress to Facebook app events. It hooks
 * TutorialManager's static events in Awake and unhooks them in OnDestroy. Each handler ignores ids
 * other than TrackedTutorialId, and completing or skipping that tutorial destroys the component,
 * which ends the tracking.
 */
using Belsavel.Core;
using Belsavel.Social;
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.Tutorials
{
  public class TutorialAppEventBehaviour : MonoBehaviour
  {
    private void Awake()
    {
      AddTutorialListeners();
    }

    private void OnDestroy()
    {
      RemoveTutorialListeners();
    }

    /// <summary>
    /// Zero until it is set, so until then only tutorial id 0 is tracked.
    /// </summary>
    public int TrackedTutorialId { get; set; }

    private void AddTutorialListeners()
    {
      TutorialManager.TutorialAdvancedToStep += HandleTutorialAdvancedToStep;
      TutorialManager.TutorialComplete += HandleTutorialComplete;
      TutorialManager.TutorialSkipped += HandleTutorialSkipped;
    }

    private void RemoveTutorialListeners()
    {
      TutorialManager.TutorialAdvancedToStep -= HandleTutorialAdvancedToStep;
      TutorialManager.TutorialComplete -= HandleTutorialComplete;
      TutorialManager.TutorialSkipped -= HandleTutorialSkipped;
    }

    private void HandleTutorialAdvancedToStep(int tutorialId, int stepId)
    {
      if (tutorialId != TrackedTutorialId)
      {
        return;
      }

      // Each step advance logs a CompletedTutorial event with no value and the step id under
      // "Tutorial Step".
      Singleton<FacebookHelper>.Instance.LogAppEvent(
        AppEventType.CompletedTutorial,
        default(float?),
        new Dictionary<string, object>()
        {
          {"Tutorial Step", stepId}
        }
      );
    }

    private void HandleTutorialComplete(int tutorialId)
    {
      if (tutorialId != TrackedTutorialId)
      {
        return;
      }

      // Destroys only this component, not its GameObject; OnDestroy then removes the listeners.
      Destroy(this);
    }

    private void HandleTutorialSkipped(int tutorialId)
    {
      if (tutorialId != TrackedTutorialId)
      {
        return;
      }

      Destroy(this);
    }
  }
}
