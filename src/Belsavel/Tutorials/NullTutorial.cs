/*
 * Tutorial that does nothing: its id is 0, it never plays, and PlayFromStep returns false. Its
 * events start with empty handlers and are never raised, so callers can subscribe to them and call
 * its methods without null checks.
 */
using System;

namespace Belsavel.Tutorials
{
  public class NullTutorial : ITutorial
  {
    #region ITutorial implementation

    public event Action<ITutorial, ITutorialStep> TutorialAdvancedToStep = (a, b) => { };
    public event Action<ITutorial> TutorialComplete = (a) => { };
    public event Action<ITutorial> TutorialSkipped = (a) => { };

    public int TutorialId
    {
      get
      {
        return 0;
      }
    }

    public void Play()
    {
    }

    public bool PlayFromStep(int stepId)
    {
      return false;
    }

    public bool IsPlaying()
    {
      return false;
    }

    public void Stop()
    {
    }

    #endregion
  }
}
