/*
 * One true-or-false condition over current game state, tested by calling Matches.
 */
namespace Belsavel.Quests
{
    public interface IRequirementMatcher
    {
        bool Matches();
    }
}
