/*
 * Drop ingredient kinds, starting at 1, so 0 is not a member.
 */
namespace Belsavel.Game
{
    public enum DropIngredientType
    {
        Type1 = 1,
        Type2,
        Type3,
        Type4
    }
}
