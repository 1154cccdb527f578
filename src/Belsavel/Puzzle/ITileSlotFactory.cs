/*
 * Makes tile slots at world positions and grid coordinates, and offers SetActive and Clear.
 */
using UnityEngine;

namespace Belsavel.Puzzle
{
    public interface ITileSlotFactory
    {
        ITileSlot MakeTileSlot(Vector3 worldPosition, int x, int y);
        void SetActive(bool value);
        void Clear();
    }
}
