/*
 * Handles a redeemed gift given a Unix time and reports the result as a bool.
 */
namespace Belsavel.Puzzle
{
    public interface IPuzzleSocialGiftManager
    {
        bool HandleGiftRedeemed(int unixTime);
    }
}
