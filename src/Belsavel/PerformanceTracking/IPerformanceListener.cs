/*
 * Contract for components that report a tracking priority and their supported performance tiers,
 * and that react when the tier changes.
 */
namespace Belsavel.PerformanceTracking
{
    public interface IPerformanceListener
    {
        int TrackingPriority();

        PerformanceTier[] GetTiers();

        void UpdateOnTierChange(PerformanceTier fromTier, PerformanceTier toTier);
    }
}
