namespace Belsavel.Puzzle
{
    /// <summary>
    /// Marker interface for a puzzle win condition; it declares no members.
    /// </summary>
    public interface IWinCondition
    {
    }
}
