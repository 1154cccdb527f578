/*
 * Exposes the puzzle board a controller works on.
 */
namespace Belsavel.Puzzle
{
    public interface IPuzzleBoardController
    {
        IPuzzleBoard Board { get; }
    }
}
