/*
 * Asset loader contract: a name, synchronous and asynchronous single-asset loads that return
 * AssetLoadRequest, a preload coroutine, and conditional or unconditional unloading.
 */
using System.Collections;

namespace Belsavel.Core
{
    public interface IAssetLoader
    {
        string Name { get; }

        AssetLoadRequest LoadAsset(string assetName);

        AssetLoadRequest LoadAssetAsync(string assetName);

        IEnumerator PreloadAssets();

        bool UnloadIfNecessary();

        void Unload();
    }
}
