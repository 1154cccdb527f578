/*
 * Fills ObjectPool ahead of use. Each PoolPrefab call loads a prefab from local assets,
 * instantiates it and offers the instance to the pool, destroying it if the pool refuses. Loads
 * run on CoroutineHelper rather than on a component. Null callbacks are replaced with empty
 * delegates so they can be invoked without checks.
 */
using UnityEngine;
using System.Collections;

namespace Belsavel.Core
{
    public class PrefabPooler
    {
        /// <summary>
        /// Limit passed to ObjectPool.AddObject with every pooled instance.
        /// </summary>
        const int kObjectPoolLimit = 5;

        public static void PoolPrefabBatched(string prefabName, int numTimes, System.Action<int, bool> callback = null)
        {
            callback = callback ?? delegate(int a, bool b) { };
            for (var i = 0; i < numTimes; i++)
            {
                // Copying i gives each closure its own index; capturing the loop variable would
                // let every callback see its final value, numTimes. With numTimes 3 the callbacks
                // receive 0, 1 and 2.
                var loopValue = i;
                PoolPrefab(prefabName, (success) => { callback(loopValue, success); });
            }
        }

        public static void PoolPrefab(string prefabName, System.Action<bool> callback = null)
        {
            callback = callback ?? delegate(bool a) { };

            CoroutineHelper.StartCoroutine(InstantiateObjectAsync(prefabName, (newObject) =>
                                                                                         {
                                                                                             var objectPooled = ObjectPool.Instance.AddObject(newObject, prefabName, kObjectPoolLimit);
                                                                                             if (!objectPooled && newObject != null)
                                                                                             {
                                                                                                 Object.Destroy(newObject);
                                                                                             }
                                                                                             callback(objectPooled);
                                                                                         }));
        }

        private static IEnumerator InstantiateObjectAsync(string prefabName, System.Action<GameObject> callback = null)
        {
            callback = callback ?? delegate(GameObject a) { };

            var request = AssetManager.Instance.LoadLocalAssetAsync(prefabName + ".prefab");
            // Polls once per frame until the request reports finished, instead of yielding the
            // request itself.
            while (!request.IsFinished)
            {
                yield return null;
            }

            GameObject loadedObject = null;
            if (string.IsNullOrEmpty(request.Error))
            {
                var requestObject = request.Asset<GameObject>();
                if (requestObject != null)
                {
                    loadedObject = Object.Instantiate(requestObject) as GameObject;
                }
            }

            callback(loadedObject);
        }
    }
}
