/*
 * Priority values for quest actions; Shared is the only member.
 */
namespace Belsavel.QuestActions
{
    public enum QuestActionPriority
    {
        Shared
    }
}
