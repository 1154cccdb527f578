/*
 * Names the primary tile property kinds with explicit values: no member uses 1, and the rest run
 * from 2 to 14. Because the values are explicit, reordering the members does not change any
 * number.
 */
namespace Belsavel.Game
{
    public enum TilePrimaryPropertyType
    {
        None = 0,
        Colored = 2,
        Special = 3,
        DropIngredient = 4,
        Breakable = 5,
        Chargeable = 6,
        Pinata = 7,
        Splitter = 8,
        Spreadable = 9,
        Control = 10,
        Deadweight = 11,
        Burrow = 12,
        SpreadablePlus = 13,
        FireworkPad = 14
    }
}
