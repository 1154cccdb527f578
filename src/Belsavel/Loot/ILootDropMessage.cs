/*
 * Loot drop message exposing its base data, its reward and a validity check.
 */
namespace Belsavel.Loot
{
    public interface ILootDropMessage
    {
        BaseLootDropMessage BaseLootDrop();

        ILootDropRewardMessage GetLootDropReward();

        bool IsValid();
    }
}
