/*
 * Belt directions: four straight ones and eight two-part turns, with None as 0.
 */
namespace Belsavel.Game
{
    public enum ConveyorBeltDirection
    {
        None = 0,
        Up,
        Down,
        Left,
        Right,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight,
        LeftUp,
        LeftDown,
        RightUp,
        RightDown
    }
}
