/*
 * Base for tutorial actions built from messages. Subclasses need a public parameterless
 * constructor and may override LoadFromMessage to read their settings.
 */
namespace Belsavel.Tutorials
{
  public abstract class TutorialAction : ITutorialAction
  {
    protected TutorialAction()
    {
    }

    public abstract void OnActionStarted();
    public abstract void OnActionEnded();
    public abstract bool IsExitConditionMet();

    public virtual void LoadFromMessage(TutorialActionMessage message)
    {
    }
  }
}
