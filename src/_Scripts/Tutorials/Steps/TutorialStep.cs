/*
 * Tutorial step that hands all its work to a queue of actions. AddAction queues them, OnStepEnter
 * starts processing, OnUpdate advances the queue on each call and OnStepExit finishes it; the step
 * counts as finished once every queued action's exit condition is met.
 */
using UnityEngine;

namespace Belsavel.Tutorials
{
  public class TutorialStep : ITutorialStep
  {
    /// <summary>
    /// Only stored by this class; nothing here waits on it.
    /// </summary>
    [SerializeField] private float _delay;

    private TutorialActionQueue _actionQueue = new TutorialActionQueue();

    public TutorialStep (int stepId, float delay = 0.0f, bool isCheckpoint = false)
    {
      StepId = stepId;
      Delay = delay;
      IsCheckpoint = isCheckpoint;
    }

    public float Delay
    {
      get
      {
        return _delay;
      }
      set
      {
        _delay = value;
      }
    }

    public int StepId { get; private set; }
    public bool IsCheckpoint { get; private set; }

    public bool IsFinished()
    {
      return _actionQueue.AreAllExitConditionsMet();
    }

    public void OnStepEnter()
    {
      _actionQueue.StartProcessing();
    }

    public void OnUpdate()
    {
      _actionQueue.Update();
    }

    public void OnStepExit()
    {
      _actionQueue.FinishProcessing();
    }

    public void AddAction(ITutorialAction action)
    {
      _actionQueue.AddAction(action);
    }
  }
}
