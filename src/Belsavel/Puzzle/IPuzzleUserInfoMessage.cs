/*
 * Exposes the underlying puzzle user info message.
 */
using Belsavel.Puzzle.User;

namespace Belsavel.Puzzle
{
    public interface IPuzzleUserInfoMessage
    {
        PuzzleUserInfoMessage PuzzleUserInfo { get; }
    }
}
