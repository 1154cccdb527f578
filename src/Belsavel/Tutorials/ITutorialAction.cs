/*
 * One unit of tutorial behaviour, with start and end hooks and an exit test.
 */
namespace Belsavel.Tutorials
{
  public interface ITutorialAction
  {
    void OnActionStarted();
    void OnActionEnded();
    bool IsExitConditionMet();
  }
}
