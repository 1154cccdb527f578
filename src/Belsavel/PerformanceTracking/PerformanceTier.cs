/*
 * Performance tiers from DEGENERATE up to ULTRA, with values increasing in that order.
 */
namespace Belsavel.PerformanceTracking
{
    public enum PerformanceTier
    {
        DEGENERATE = 0,
        LOW = 15,
        MEDIUM = 25,
        HIGH = 40,
        ULTRA = 55
    }
}
