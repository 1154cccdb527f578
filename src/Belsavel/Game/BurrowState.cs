/*
 * States a burrow moves through, starting at Available.
 */
namespace Belsavel.Game
{
    public enum BurrowState
    {
        Available = 0,
        Targeted,
        Occupied,
        Reinforced,
        Damaged,
        Destroyed
    }
}
