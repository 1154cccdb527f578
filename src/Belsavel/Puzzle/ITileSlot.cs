/*
 * A grid slot with x and y coordinates, its neighboring slots and a tile-presence check.
 */
using System.Collections.Generic;

namespace Belsavel.Puzzle
{
    public interface ITileSlot
    {
        int X { get; set; }
        int Y { get; set; }
        List<ITileSlot> Neighbors { get; }
        bool HasTile();
    }
}
