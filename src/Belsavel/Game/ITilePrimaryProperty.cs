/*
 * Tile property that also reports its primary property type.
 */
namespace Belsavel.Game
{
    public interface ITilePrimaryProperty : ITileProperty
    {
        TilePrimaryPropertyType PropertyType();
    }
}
