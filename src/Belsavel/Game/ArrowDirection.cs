namespace Belsavel.Game
{
    public enum ArrowDirection
    {
        Up = 0,
        Down,
        Left,
        Right,
        UpDown,
        LeftRight
    }
}
