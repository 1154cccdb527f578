/*
 * Contract for a playable tutorial that raises events as it advances, completes or is skipped, and
 * can resume from a given step.
 */
using System;

namespace Belsavel.Tutorials
{
  public interface ITutorial
  {
    event Action<ITutorial, ITutorialStep> TutorialAdvancedToStep;
    event Action<ITutorial> TutorialComplete;
    event Action<ITutorial> TutorialSkipped;

    int TutorialId { get; }

    void Play();
    bool PlayFromStep(int stepId);
    bool IsPlaying();
    void Stop();
  }
}
