/*
 * Loads assets through Unity's Resources API and caches each result by name, handing callers
 * AssetLoadRequest objects. LoadAsset and LoadAssetAsync check the cache first, which refreshes
 * the entry's last-access time. On a miss they create a SynchronousAsset or AsynchronousAsset,
 * which starts loading in its constructor, and store it under the name. UnloadIfNecessary later
 * evicts entries not accessed within the AssetManager's unload time. An asynchronous entry's
 * Request is swapped for a finished ResourcesLoadRequest once its coroutine completes, so later
 * callers get a request that is already done.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Belsavel.Core
{

    /// <summary>
    /// Wraps an object already in memory as a request that succeeds at once: no error, finished,
    /// and progress 1.
    /// </summary>
    public class ResourcesLoadRequest : AssetLoadRequest
    {
        protected UnityEngine.Object obj;
        public ResourcesLoadRequest(UnityEngine.Object obj)
        {
            this.obj = obj;
        }

        public override string Error { get { return null; } }
        public override bool IsFinished { get { return true; } }
        public override float Progress { get { return 1.0f; } }
        public override T Asset<T>()
        {
            // The as cast gives null when the object is null or is not of type T, rather than
            // throwing.
            return obj as T;
        }
    }

    public class ResourcesLoader : IAssetLoader
    {
        public ResourcesLoader(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public AssetLoadRequest LoadAsset(string assetName)
        {
            var loadedAsset = TryLoadCachedAsset(assetName);
            if (loadedAsset != null) { return loadedAsset; }
            IResourcesLoaderAsset bundleAsset = new SynchronousAsset(assetName);
            // The entry is cached even when Resources.Load found nothing, so later calls for that
            // name get a finished request holding null.
            _cachedAssets[assetName] = bundleAsset;
            return bundleAsset.Request;
        }

        public AssetLoadRequest LoadAssetAsync(string assetName)
        {
            var loadedAsset = TryLoadCachedAsset(assetName);
            if (loadedAsset != null) { return loadedAsset; }
            IResourcesLoaderAsset bundleAsset = new AsynchronousAsset(assetName);
            _cachedAssets[assetName] = bundleAsset;
            return bundleAsset.Request;
        }

        private AssetLoadRequest TryLoadCachedAsset(string assetName)
        {
            if (!_cachedAssets.ContainsKey(assetName)) { return null; }

            var loadedAsset = _cachedAssets[assetName];
            // Every cache hit refreshes the access time, which keeps the entry from being evicted
            // by UnloadIfNecessary.
            loadedAsset.LastAccessTime = Time.time;
            return loadedAsset.Request;
        }

        public IEnumerator PreloadAssets() { return null; }

        #region Unloading unused assets
        public bool UnloadIfNecessary()
        {
            // Entries last accessed before now minus the unload time are dropped. With Time.time
            // at 100 and an unload time of 30, an entry last touched at 65 is cleaned up and
            // removed, while one touched at 75 stays.
            var threshold = Time.time - AssetManager.Instance.assetCacheUnloadTime;

            // Keys are copied first because removing from a Dictionary while enumerating its own
            // key collection throws.
            var allKeys = new List<string>(_cachedAssets.Keys);
            foreach (var key in allKeys)
            {
                if (_cachedAssets[key].LastAccessTime < threshold)
                {
                    _cachedAssets[key].Cleanup();
                    _cachedAssets.Remove(key);
                }
            }

            // Returns false in every case, whether or not anything was evicted.
            return false;
        }

        public void Unload()
        {
        }
        #endregion

        #region Local storage of assets

        private interface IResourcesLoaderAsset
        {
            float LastAccessTime { get; set; }
            AssetLoadRequest Request { get; }
            void Load(string assetName);
            void Cleanup();
        }

        private Dictionary<string, IResourcesLoaderAsset> _cachedAssets = new Dictionary<string, IResourcesLoaderAsset>();

        private class AsynchronousAsset : IResourcesLoaderAsset
        {
            private CoroutineHelper _coroutine;
            private ResourceRequest _asyncRequest;

            public AsynchronousAsset() { }

            public AsynchronousAsset(string assetName)
            {
                Load(assetName);
            }

            private ResourceRequest AsyncRequest
            {
                get { return _asyncRequest; }
                set
                {
                    _asyncRequest = value;

                    // Replacing the request first stops the coroutine still driving the previous
                    // one, then starts a new one.
                    if (_coroutine != null) { _coroutine.Stop(); }

                    LastAccessTime = Time.time;
                    Request = new ResourcesAsyncLoadRequest(AsyncRequest);
                    _coroutine = CoroutineHelper.StartCoroutine(Request);
                    _coroutine.CoroutineFinished += HandleAsyncLoadFinished;
                }
            }

            #region IResourcesLoaderAsset implementation

            public float LastAccessTime { get; set; }

            public AssetLoadRequest Request { get; private set; }

            public void Load(string assetName)
            {
                AsyncRequest = Resources.LoadAsync(assetName);
            }

            public void Cleanup()
            {
                if (_coroutine != null) { _coroutine.Stop(); }
            }

            #endregion

            /// <summary>
            /// Only a coroutine that ran to completion swaps in the finished request; a stopped one
            /// leaves Request as it was.
            /// </summary>
            private void HandleAsyncLoadFinished(bool manuallyStopped)
            {
                if (manuallyStopped) { return; }

                Request = new ResourcesLoadRequest(AsyncRequest.asset);
            }
        }

        private class SynchronousAsset : IResourcesLoaderAsset
        {
            private UnityEngine.Object _asset;

            public SynchronousAsset(string assetName)
            {
                Load(assetName);
            }

            public UnityEngine.Object Asset
            {
                get { return _asset; }
                set
                {
                    _asset = value;

                    LastAccessTime = Time.time;
                    Request = new ResourcesLoadRequest(Asset);
                }
            }

            #region IResourcesLoaderAsset implementation

            public float LastAccessTime { get; set; }

            public AssetLoadRequest Request { get; private set; }

            public void Load(string assetName)
            {
                Asset = Resources.Load(assetName);
            }

            public void Cleanup() { }
            #endregion
        }

        #endregion
    }
}
