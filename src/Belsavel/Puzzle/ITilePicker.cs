/*
 * Picks tiles for a level: Setup takes the level data, then FillBoard fills the listed slots on a
 * board.
 */
using System.Collections.Generic;
using Belsavel.Levels;

namespace Belsavel.Puzzle
{
    public interface ITilePicker
    {
        void Setup(ILevelDataMessage levelData);
        void FillBoard(List<ITileSlot> tileSlotsToFill, ILevelDataMessage levelData, IPuzzleBoard board);
    }
}
