/*
 * A quest action that runs on split command components, names its command and reports its
 * priority.
 */
namespace Belsavel.QuestActions
{
    public interface IQuestAction
    {
        bool Perform(string[] commandComponents);

        string GetCommand();

        QuestActionPriority GetPriority();
    }
}
