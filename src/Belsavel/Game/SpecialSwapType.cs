/*
 * Names the results of swapping special tiles together, by the pair combined: None is 0 and the
 * rest follow as 1 to 8.
 */
namespace Belsavel.Game
{
    public enum SpecialSwapType
    {
        None = 0,
        TwoLineBlasters,
        RowBlasterPlusCrossBlaster,
        ColumnBlasterPlusCrossBlaster,
        LineBlasterPlusTypeDestroyer,
        TwoCrossBlasters,
        CrossBlasterPlusTypeDestroyer,
        TypeDestroyer,
        TwoTypeDestroyers
    }
}
