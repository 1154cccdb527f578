/*
 * A tutorial step with an id, a start delay, a checkpoint flag, lifecycle hooks and attached
 * actions.
 */
namespace Belsavel.Tutorials
{
  public interface ITutorialStep
  {
    int StepId { get; }
    float Delay { get; }
    bool IsCheckpoint { get; }

    bool IsFinished();
    void OnStepEnter();
    void OnUpdate();
    void OnStepExit();
    void AddAction(ITutorialAction action);
  }
}
