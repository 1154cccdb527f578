namespace Belsavel.Game
{
    public enum TutorialComponentType
    {
<<<<<<< HEAD
        Arrow,
        Dialog,
=======
        Dialog = 0,
        Arrow,
>>>>>>> match3
        Spotlight
    }
}
