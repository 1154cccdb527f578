/*
 * Exposes the underlying TileSlotMessage.
 */
namespace Belsavel.Puzzle
{
    public interface ITileSlotMessage
    {
        TileSlotMessage TileSlot { get; }
    }
}
