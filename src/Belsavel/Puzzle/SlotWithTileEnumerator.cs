/*
 * Enumerates board slots of type T as the base class does, but also skips any slot whose HasTile
 * returns false.
 */
namespace Belsavel.Puzzle
{
    public class SlotWithTileEnumerator<T> : SlotEnumerator<T> where T : class, ITileSlot
    {
        public SlotWithTileEnumerator(IPuzzleBoard board) : base(board)
        {
        }

        protected override bool Accepts(T slot)
        {
            return slot != null && slot.HasTile();
        }
    }
}
