/*
 * Declares a tile property that also reports which secondary property type it is, on top of
 * ITileProperty.
 */
namespace Belsavel.Game
{
    public interface ITileSecondaryProperty : ITileProperty
    {
        TileSecondaryPropertyType PropertyType();
    }
}
