/*
 * Loads a texture through AssetManager on a coroutine hosted by a TextureLoader component on the
 * given GameObject and hands the result to a callback. A load error gives the callback a null
 * texture. Because the coroutine belongs to that object, deactivating or destroying it stops the
 * load before the callback runs.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Belsavel.Core
{
    public class TextureLoader : MonoBehaviour
    {
        public static void LoadTextureOnObject(GameObject onObject, string textureName, Action<Texture> callback)
        {
            TextureLoader textureLoader = onObject.GetOrAddComponent<TextureLoader>();
            textureLoader.LoadTexture(textureName, callback);
        }

        private void LoadTexture(string textureName, Action<Texture> callback)
        {
            StartCoroutine(LoadTextureAsync(textureName, callback));
        }

        private IEnumerator LoadTextureAsync(string textureName, Action<Texture> callback)
        {
            AssetLoadRequest request = AssetManager.Instance.LoadAsset(textureName);
            yield return StartCoroutine(request);

            Texture texture = null;
            // Only an empty error string counts as success; otherwise texture stays null.
            if (string.IsNullOrEmpty(request.Error))
            {
                texture = request.Asset<Texture>();
            }
            if (callback != null)
            {
                callback(texture);
            }
        }
    }
}
