/*
 * Kinds of bonus. BoostController uses them to pick a boost class and as the item key for owned
 * quantities.
 */
namespace Belsavel.Game
{
    public enum BonusType
    {
        BonusTypeNone = 0,
        BonusTypeCrossBlaster,
        BonusTypeTileRemover,
        BonusTypeTypeDestroyer,
        BonusTypeExtraMoves
    }
}
