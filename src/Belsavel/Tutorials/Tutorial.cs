/*
 * Runs a tutorial's steps in order on a coroutine. Each step waits its Delay, becomes current and
 * raises TutorialAdvancedToStep. It is then entered and updated once, updated once per frame until
 * IsFinished returns true, and exited. Starting playback stops any current run first. Between
 * steps the current step is a NullTutorialStep, so Stop can call OnStepExit without a null check.
 * TutorialComplete fires after the last step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.Tutorials
{
  public class Tutorial : ITutorial
  {
    public event Action<ITutorial, ITutorialStep> TutorialAdvancedToStep = (a, b) => { };
    public event Action<ITutorial> TutorialComplete = (a) => { };
    public event Action<ITutorial> TutorialSkipped = (a) => { };

    private List<ITutorialStep> _steps = new List<ITutorialStep>();
    /// <summary>
    /// Never null; a NullTutorialStep is held whenever no step is running.
    /// </summary>
    private ITutorialStep _currentStep = new NullTutorialStep();
    private CoroutineHelper _coroutine;
    private bool _isPlaying;

    public Tutorial(int tutorialId)
    {
      TutorialId = tutorialId;
    }

    public int TutorialId { get; private set; }

    public void AddStep(ITutorialStep step)
    {
      // Steps play in the order they were added; adding one during playback extends the running
      // loop, because RunSteps rereads Count on every pass.
      _steps.Add(step);
    }

    public void Play()
    {
      PlayFromIndex(0);
    }

    /// <summary>
    /// Example: steps with ids 1 to 5, where id 2 is a checkpoint. PlayFromStep(4) finds index 3,
    /// walks back to index 1 (id 2) and plays from there. If no earlier step is a checkpoint, play
    /// starts at index 0.
    /// </summary>
    public bool PlayFromStep(int stepId)
    {
      int index = _steps.FindIndex(step => step.StepId == stepId);
      // An unknown step id stops any playback and raises TutorialSkipped instead of starting.
      if (index < 0)
      {
        Debug.LogWarning("Tutorial " + TutorialId + " has no step " + stepId + ", skipping it.");
        Stop();
        TutorialSkipped(this);
        return false;
      }

      while (index > 0 && !_steps[index].IsCheckpoint)
      {
        index--;
      }

      PlayFromIndex(index);
      return true;
    }

    public bool IsPlaying()
    {
      return _isPlaying;
    }

    public void Stop()
    {
      // Does nothing when idle, so calling it twice has no further effect.
      if (!_isPlaying)
      {
        return;
      }

      _isPlaying = false;
      if (_coroutine != null)
      {
        _coroutine.Stop();
        _coroutine = null;
      }

      // The current step gets the same exit call it would get on finishing normally.
      _currentStep.OnStepExit();
      _currentStep = new NullTutorialStep();
    }

    private void PlayFromIndex(int index)
    {
      // Stops any run in progress so that two coroutines never drive the same tutorial.
      Stop();

      _isPlaying = true;
      _coroutine = CoroutineHelper.StartCoroutine(RunSteps(index));
    }

    private IEnumerator RunSteps(int index)
    {
      for (int i = index; i < _steps.Count; ++i)
      {
        ITutorialStep step = _steps[i];
        // The delay passes before the step becomes current, so stopping during it exits only a
        // NullTutorialStep.
        if (step.Delay > 0.0f)
        {
          yield return new WaitForSeconds(step.Delay);
        }

        _currentStep = step;
        TutorialAdvancedToStep(this, step);
        step.OnStepEnter();
        // One update right away lets a step finish in the same frame it starts.
        step.OnUpdate();

        while (!step.IsFinished())
        {
          yield return null;
          step.OnUpdate();
        }

        step.OnStepExit();
        _currentStep = new NullTutorialStep();
      }

      // Cleared before TutorialComplete is raised, so handlers see the tutorial idle and may play
      // it again.
      _isPlaying = false;
      _coroutine = null;
      TutorialComplete(this);
    }
  }
}
