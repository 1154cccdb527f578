namespace Belsavel.Tutorials
{
    public enum TutorialProgressState
    {
        Started,
        Completed,
        Skipped
    }
}
