/*
 * Four facing directions whose int values run from 0 to 3 in the order Down, Left, Up, Right.
 */
namespace Belsavel.Core
{
    public enum Direction
    {
        Down,
        Left,
        Up,
        Right
    }
}
