/*
 * A special swap that reports its type and returns the tiles it matched on the board.
 */
namespace Belsavel.Game
{
    public interface ISpecialSwap
    {
        SpecialSwapType Type();
        MatchedTiles Apply(AppBoardController boardController);
    }
}
