/*
 * Finds matches from a tile slot into a match collector, counts potential matches and reports a
 * move count.
 */
namespace Belsavel.Puzzle
{
    public interface IMatchFinder
    {
        void FindMatchForTileSlot(ITileSlot tileSlot, IMatchedTiles match);
        int CountPotentialMatchesForTileSlot(ITileSlot slot);
        int MoveCount();
    }
}
