/*
 * Directions an arrow can point, including the two two-way cases.
 */
namespace Belsavel.Game
{
    public enum ArrowDirection
    {
        Up,
        Down,
        Left,
        Right,
        UpDown,
        LeftRight
    }
}
