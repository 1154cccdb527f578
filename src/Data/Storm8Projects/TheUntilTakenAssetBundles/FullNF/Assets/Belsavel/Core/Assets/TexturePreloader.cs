/*
 * Starts a coroutine through CoroutineHelper that asks AssetManager to load an asset already in
 * memory and waits until the request finishes, discarding the result; nothing is downloaded.
 */
using System.Collections;
using UnityEngine;

namespace Belsavel.Core
{
    public class TexturePreloader
    {
        public static void PreloadTexture(string textureName)
        {
            CoroutineHelper.StartCoroutine(PreloadTextureAsync(textureName));
        }

        private static IEnumerator PreloadTextureAsync(string textureName)
        {
            AssetLoadRequest request = AssetManager.Instance.LoadLocalAssetAsync(textureName);
            while (!request.IsFinished)
            {
                yield return null;
            }
        }
    }
}
