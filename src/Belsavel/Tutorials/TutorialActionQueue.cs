/*
 * Runs tutorial actions one at a time, in the order they were added. StartProcessing starts the
 * first action. Each Update ends every action whose exit condition holds and starts the next.
 * FinishProcessing ends the current action and marks the queue done.
 */
using System.Collections.Generic;

namespace Belsavel.Tutorials
{
  public class TutorialActionQueue
  {
    private List<ITutorialAction> _actions = new List<ITutorialAction>();
    /// <summary>
    /// -1 means not started and Count means finished; any value in between indexes the running
    /// action.
    /// </summary>
    private int _currentIndex = -1;

    public void AddAction(ITutorialAction action)
    {
      if (action == null)
      {
        return;
      }

      _actions.Add(action);
    }

    public void StartProcessing()
    {
      _currentIndex = -1;
      StartNextAction();
    }

    public void Update()
    {
      // Loops, so several actions that are already satisfied all finish in a single update.
      while (IsProcessing() && _actions[_currentIndex].IsExitConditionMet())
      {
        _actions[_currentIndex].OnActionEnded();
        StartNextAction();
      }
    }

    public void FinishProcessing()
    {
      if (IsProcessing())
      {
        _actions[_currentIndex].OnActionEnded();
      }

      _currentIndex = _actions.Count;
    }

    /// <summary>
    /// Checks every action regardless of the current index, and returns true for an empty queue.
    /// </summary>
    public bool AreAllExitConditionsMet()
    {
      for (int i = 0; i < _actions.Count; ++i)
      {
        if (!_actions[i].IsExitConditionMet())
        {
          return false;
        }
      }

      return true;
    }

    private bool IsProcessing()
    {
      return _currentIndex >= 0 && _currentIndex < _actions.Count;
    }

    private void StartNextAction()
    {
      _currentIndex++;
      if (IsProcessing())
      {
        _actions[_currentIndex].OnActionStarted();
      }
    }
  }
}
