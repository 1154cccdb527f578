/*
 * Read-only amounts and ids that a reward factory turns into rewards; each factory reads only the
 * fields it uses, as PuzzleRewardFactory reads just favor points and energy.
 */
namespace Belsavel.Rewards
{
    public interface IRewardDescriptor
    {
        int Cash { get; }
        int Cash2 { get; }
        int Experience { get; }
        int FavorPoints { get; }
        int Food { get; }
        int Stars { get; }
        int Energy { get; }
        int ItemId { get; }
        int ItemQuantity { get; }
        bool ApplyItemReward { get; }
        bool CheckStorageCapacity { get; }
        int UnlockItemId { get; }
        int UnlockCraftId { get; }
        int UnlockExpansionId { get; }
        string Title { get; }
    }
}
