/*
 * Marker interface for a puzzle game; it declares no members.
 */
namespace Belsavel.Puzzle
{
    public interface IPuzzleGame
    {
    }
}
