/*
 * Device quality tiers ordered LOW 0, MEDIUM 1, HIGH 2. AssetRegistry appends the tier's name to
 * asset keys.
 */
namespace Belsavel.Core.AppConstants
{
    public enum AssetQuality
    {
        LOW = 0,
        MEDIUM = 1,
        HIGH = 2
    }
}
