namespace Belsavel.Game
{
    public enum TutorialComponentType
    {
        Dialog = 0,
        Arrow,
        Spotlight
    }
}
