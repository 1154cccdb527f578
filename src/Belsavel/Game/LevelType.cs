/*
 * Lists the kinds of puzzle level: Recipe is set to 0 and the rest follow as 1 to 3.
 */
namespace Belsavel.Game
{
    public enum LevelType
    {
        Recipe = 0,
        Boss,
        Drop,
        Glass
    }
}
