/*
 * Conveyor belt variants, with None as 0.
 */
namespace Belsavel.Game
{
    public enum ConveyorBeltType
    {
        None = 0,
        Type1,
        Type2,
        Type3,
        Type4
    }
}
