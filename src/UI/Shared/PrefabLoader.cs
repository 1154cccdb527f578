/*
 * Instantiates a prefab by name as a child of this object. It takes the prefab from ObjectPool
 * when the pool can supply one, and otherwise loads it through AssetManager in a coroutine. A
 * prefab name set in the inspector is instantiated in Awake, and the public methods set the name,
 * fallback and callback before running the same path. If the load fails, the fallback prefab or a
 * bare cube is used, so the callback always receives an object. _isLoading and _wasDisabled let a
 * load cut off by disabling the object restart when it is enabled again.
 */
using UnityEngine;
using System.Collections;

namespace Belsavel.Core
{
    public class PrefabLoader : MonoBehaviour
    {
        [SerializeField]
        private string _prefabName;
        [SerializeField]
        private GameObject _fallbackPrefab;

        [SerializeField]
        private bool _worldPositionStays;

        private System.Action<GameObject> _callback;
        /// <summary>
        /// _isLoading stays true when deactivation stops the load coroutine before it resets the
        /// flag, and OnEnable checks for exactly that to restart the load.
        /// </summary>
        private bool _isLoading;
        private bool _wasDisabled;

        protected virtual void Awake()
        {
            if (!string.IsNullOrEmpty(_prefabName))
            {
                InstantiateObject();
            }
        }

        void OnEnable()
        {
            // If we were called to load and we were disabled, we need to restart loading
            if (_isLoading && _wasDisabled)
            {
                InstantiateObject();
            }

            _wasDisabled = false;
        }

        void OnDisable()
        {
            _wasDisabled = true;
        }

        public bool InstantiateObject(string prefabName, GameObject fallbackPrefab, System.Action<GameObject> callback)
        {
            _prefabName = prefabName;
            _fallbackPrefab = fallbackPrefab;
            _callback = callback;

            return InstantiateObject();
        }

        public bool InstantiateObject(string prefabName, System.Action<GameObject> callback)
        {
            // Keeps the fallback prefab already held, such as one set in the inspector.
            return InstantiateObject(prefabName, _fallbackPrefab, callback);
        }

        public static void InstantiateOnObject(GameObject onObject, string prefabName, System.Action<GameObject> callback = null)
        {
            if (string.IsNullOrEmpty(prefabName) || onObject == null) {
                return;
            }

            var createdObject = ObjectPool.Instance.InstantiateOnObject(onObject, prefabName);
            if (createdObject != null)
            {
                // On a pool hit the callback runs at once and no PrefabLoader is added.
                if (callback != null) {
                    callback(createdObject);
                }
                return;
            }

            var loader = onObject.GetOrAddComponent<PrefabLoader>();
            loader.InstantiateObject(prefabName, callback);
        }

        private bool InstantiateObject()
        {
            // Nothing starts on an inactive object and _isLoading is not set, so OnEnable will not
            // retry this call.
            if (!isActiveAndEnabled) { return false; }

            var createdObject = ObjectPool.Instance.InstantiateOnObject(gameObject, _prefabName);
            if (createdObject != null)
            {
                createdObject.transform.SetParent(transform, _worldPositionStays);
                if (_callback != null) {
                    _callback(createdObject);
                }
            }
            else
            {
                StartCoroutine(InstantiateObjectAsync(_prefabName, _fallbackPrefab, _worldPositionStays, _callback));
                // True means a coroutine load was started; a pool hit or an inactive object
                // returns false.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works from parameters captured at start, so later changes to the fields do not affect a
        /// load already running.
        /// </summary>
        private IEnumerator InstantiateObjectAsync(string prefabName, GameObject fallbackPrefab, bool worldPositionStays, System.Action<GameObject> callback)
        {
            _isLoading = true;
            var request = AssetManager.Instance.LoadAsset(prefabName + ".prefab");
            yield return StartCoroutine(request);
            _isLoading = false;

            GameObject obj = null;
            if (string.IsNullOrEmpty(request.Error)) {
                var requestObject = request.Asset<GameObject>();
                if (requestObject != null) {
                    obj = Instantiate(requestObject) as GameObject;
                }
            }

            if (obj == null) {
                obj = InstantiateFallbackPrefab(fallbackPrefab);
            }

            obj.transform.SetParent(transform, worldPositionStays);

            if (callback != null) {
                callback(obj);
            }
        }

        private GameObject InstantiateFallbackPrefab(GameObject fallbackPrefab)
        {
            if (fallbackPrefab != null) {
                return Instantiate(fallbackPrefab) as GameObject;
            }

            var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.RemoveComponent<BoxCollider>();
            return go;
        }
    }
}
