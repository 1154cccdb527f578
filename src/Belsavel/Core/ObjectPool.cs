/*
 * Scene-level pool that keeps inactive GameObjects in per-prefab-name lists so they can be reused
 * instead of created again. AddObject parks an object inactive under the pool's transform;
 * InstantiateOnObject hands back the most recently added one, reparented and active; Trim shrinks
 * a list by destroying the extras. Each entry point prunes destroyed objects first, because Unity
 * objects compare equal to null once destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.Core
{
    public class ObjectPool : Singleton<ObjectPool>
    {
        const int kDefaultObjectLimit = 10;

        /// <summary>
        /// Lists are created on first AddObject for a name and never removed, even when emptied.
        /// </summary>
        private Dictionary<string, List<GameObject>> _pooledObjects = new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// Returns true if the object is pooled afterwards, including when it was already present;
        /// false for null or unnamed input, or when the list already holds limit objects. The limit
        /// is checked per call, not stored per name.
        /// </summary>
        public bool AddObject(GameObject pooledObject, string prefabName, int limit = kDefaultObjectLimit)
        {
            if (pooledObject == null || string.IsNullOrEmpty(prefabName))
            {
                return false;
            }

            var objects = ObjectsForName(prefabName);
            if (objects.Contains(pooledObject))
            {
                return true;
            }
            if (objects.Count >= limit)
            {
                return false;
            }

            // Deactivating and parenting under the pool hides the object; worldPositionStays false
            // keeps its local transform values unchanged.
            pooledObject.SetActive(false);
            pooledObject.transform.SetParent(transform, false);
            objects.Add(pooledObject);
            return true;
        }

        /// <summary>
        /// Takes from the end of the list, so the last object added comes out first. Returns null
        /// when nothing is pooled under the name.
        /// </summary>
        public GameObject InstantiateOnObject(GameObject onObject, string prefabName)
        {
            List<GameObject> objects;
            if (string.IsNullOrEmpty(prefabName) || !_pooledObjects.TryGetValue(prefabName, out objects))
            {
                return null;
            }

            // Destroyed entries are dropped before the empty check so a list of dead objects
            // reports as empty.
            objects.RemoveAll(pooledObject => pooledObject == null);
            if (objects.Count == 0)
            {
                return null;
            }

            var instance = objects[objects.Count - 1];
            objects.RemoveAt(objects.Count - 1);

            // With a null onObject the instance stays parented under the pool, only reactivated.
            if (onObject != null)
            {
                instance.transform.SetParent(onObject.transform, false);
            }
            instance.SetActive(true);
            return instance;
        }

        /// <summary>
        /// Keeps at most count live objects, destroying the most recently added ones first; a count
        /// of zero empties the list.
        /// </summary>
        public void Trim(string prefabName, int count)
        {
            List<GameObject> objects;
            if (string.IsNullOrEmpty(prefabName) || !_pooledObjects.TryGetValue(prefabName, out objects))
            {
                return;
            }

            objects.RemoveAll(pooledObject => pooledObject == null);
            while (objects.Count > count)
            {
                var pooledObject = objects[objects.Count - 1];
                objects.RemoveAt(objects.Count - 1);
                Destroy(pooledObject);
            }
        }

        /// <summary>
        /// Creates and registers the list on first use, so callers always receive a non-null list.
        /// </summary>
        private List<GameObject> ObjectsForName(string prefabName)
        {
            List<GameObject> objects;
            if (!_pooledObjects.TryGetValue(prefabName, out objects))
            {
                objects = new List<GameObject>();
                _pooledObjects.Add(prefabName, objects);
            }
            objects.RemoveAll(pooledObject => pooledObject == null);
            return objects;
        }
    }
}
