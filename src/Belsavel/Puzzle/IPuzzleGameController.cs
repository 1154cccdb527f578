/*
 * Marker interface for a puzzle game controller; it declares no members.
 */
namespace Belsavel.Puzzle
{
    public interface IPuzzleGameController
    {
    }
}
