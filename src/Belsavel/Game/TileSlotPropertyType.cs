/*
 * Names the properties a board slot can carry, with explicit values 2 to 7 after None.
 */
namespace Belsavel.Game
{
    public enum TileSlotPropertyType
    {
        None = 0,
        Glass = 2,
        Trapped = 3,
        WallRight = 4,
        WallTop = 5,
        Chain = 6,
        DropTarget = 7
    }
}
