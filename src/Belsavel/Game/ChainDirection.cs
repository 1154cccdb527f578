/*
 * The four sides a chain can point to.
 */
namespace Belsavel.Game
{
    public enum ChainDirection
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
