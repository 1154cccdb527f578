/*
 * Glass tile shapes, with Blank as 0.
 */
namespace Belsavel.Game
{
    public enum GlassType
    {
        Blank = 0,
        Rectangle,
        Square,
        Special
    }
}
