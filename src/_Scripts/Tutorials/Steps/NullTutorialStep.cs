/*
 * Step that does nothing: it reports id 0, no delay and no checkpoint, counts as finished whenever
 * asked, and ignores every lifecycle call and added action.
 */
namespace Belsavel.Tutorials
{
  public class NullTutorialStep : ITutorialStep
  {
    #region ITutorialStep implementation

    public int StepId
    {
      get
      {
        return 0;
      }
    }

    public float Delay
    {
      get
      {
        return 0.0f;
      }
    }

    public bool IsCheckpoint
    {
      get
      {
        return false;
      }
    }

    public bool IsFinished()
    {
      return true;
    }

    public void OnStepEnter()
    {
    }

    public void OnUpdate()
    {
    }

    public void OnStepExit()
    {
    }

    public void AddAction(ITutorialAction action)
    {
    }

    #endregion
  }
}
