/*
 * A tile with settable x and y slot coordinates.
 */
namespace Belsavel.Puzzle
{
    public interface ITile
    {
        int SlotX { get; set; }
        int SlotY { get; set; }
    }
}
