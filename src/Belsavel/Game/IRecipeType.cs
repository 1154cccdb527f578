/*
 * Exposes the recipe amount a type counts toward.
 */
namespace Belsavel.Game
{
    public interface IRecipeType
    {
        RecipeAmountMessage RecipeAmountMessage { get; }
    }
}
