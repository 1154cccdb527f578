/*
 * Accepts a swap only when exactly two distinct, non-null tile slots are given, both hold tiles,
 * they are adjacent, and each slot allows the other's tile to move in.
 */
using Belsavel.Puzzle;

namespace Belsavel.Game
{
    public class AppMoveValidator : IMoveValidator
    {
        public AppMoveValidator()
        {
        }

        public bool IsValidMove(Belsavel.Puzzle.IPuzzleBoard board, params ITileSlot[] tileSlots)
        {
            if (tileSlots == null) return false;
            if (tileSlots.Length != 2) return false;

            var slot1 = tileSlots[0] as TileSlot;
            var slot2 = tileSlots[1] as TileSlot;

            // Reference comparison, so passing the same slot twice, or two nulls, is rejected
            // here.
            if (slot1 == slot2) return false;
            if (slot1 == null) return false;
            if (slot2 == null) return false;
            if (slot1.TileObject == null) return false;
            if (slot2.TileObject == null) return false;

            if (!TileSlot.AreAdjacent(slot1.X, slot1.Y, slot2.X, slot2.Y))
                return false;

            // Both directions are checked, since each slot decides which tile may enter it.
            if (!slot1.CanBeSwapped(slot2.TileObject)) return false;
            if (!slot2.CanBeSwapped(slot1.TileObject)) return false;

            return true;
        }
    }
}
