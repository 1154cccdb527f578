/*
 * Names special tile kinds; Jellyfish and Parrot take the values of RowBlaster and ColumnBlaster,
 * so each compares equal to its partner.
 */
namespace Belsavel.Game
{
    public enum SpecialTileType
    {
        None = 0,
        RowBlaster,
        ColumnBlaster,
        CrossBlaster,
        Firework,
        TypeDestroyer,
        Jellyfish = RowBlaster,
        Parrot = ColumnBlaster
    }
}
