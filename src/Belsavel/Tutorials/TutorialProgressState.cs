/*
 * Lists the four states a tutorial's progress can be in.
 */
namespace Belsavel.Tutorials
{
    public enum TutorialProgressState
    {
        NotStarted,
        Started,
        Completed,
        Skipped
    }
}
