/*
 * Judges whether a move over the given tile slots is valid on a board.
 */
namespace Belsavel.Puzzle
{
    public interface IMoveValidator
    {
        bool IsValidMove(IPuzzleBoard board, params ITileSlot[] tileSlots);
    }
}
