/*
 * Cache categories; GameContextCacheComponent turns User into "usr", System into "sys" and SDV
 * into "sdv" in cache file names.
 */
namespace Belsavel.Core.GameContext
{
    public enum CacheDataType
    {
        SDV,
        System,
        User
    }
}
