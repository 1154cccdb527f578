/*
 * Describes one thing a boss tosses: its image, how many it can place, which slots are valid, and
 * how to apply it to a slot.
 */
namespace Belsavel.Game
{
    public interface IBossTossDescriptor
    {
        string ImageName { get; set; }
        void ApplyToSlot(TileSlot slot);
        bool IsValidSlot(AppBoardController boardController, TileSlot slot);
        int PotentialCount();
    }
}
