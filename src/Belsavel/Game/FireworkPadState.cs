/*
 * Firework pad states from Ready through Armed to Fired.
 */
namespace Belsavel.Game
{
    public enum FireworkPadState
    {
        Ready = 0,
        Armed,
        Fired
    }
}
