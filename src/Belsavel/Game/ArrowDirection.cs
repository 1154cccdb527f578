namespace Belsavel.Game
{
    public enum ArrowDirection
    {
<<<<<<< HEAD
        Up,
=======
        Up = 0,
>>>>>>> match3
        Down,
        Left,
        Right,
        UpDown,
        LeftRight
    }
}
