using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Belsavel.Core;


namespace Belsavel.Core
{
	/// <summary>
	/// Asset bundle loader. A generic interface for accessing an asset bundle regardless of the bundle name
	/// or name within bundle. Assets are loaded and cached in the bundle loader for shared resource.
	/// </summary>
	public class AssetBundleLoader : IAssetLoader
	{
		// The number of assets to preload each from each bundle that is loaded.
		// Used to prevent a single game frame from being too loaded.
		// Note: number needs to be kinda low but tune later.
		private const int kMaxPreloadAssetPerFrame = 2;

		/// <summary>
		/// Unload sets this to null. Cached assets are still returned after that, but uncached
		/// synchronous loads give a null asset.
		/// </summary>
		private AssetBundle _bundle = null;
		/// <summary>
		/// Keyed by NormalizedKey, so "Art/Tree.prefab" and "tree.prefab" share the entry
		/// "tree.prefab".
		/// </summary>
		private Dictionary<string, UnityEngine.Object> _cachedAssets = new Dictionary<string, UnityEngine.Object>();
		/// <summary>
		/// UnloadIfNecessary compares this against Time.time. Every load call refreshes it, but
		/// preloading does not.
		/// </summary>
		private float _lastAccessTime = 0;

		public AssetBundleLoader(UnityEngine.AssetBundle bundle, string name)
		{
			_bundle = bundle;
			Name = name;

			// pretend the asset bundle was just loaded so it gets a LRU treatment not dumping immediately
			_lastAccessTime = Time.time;
		}

		// IAssetLoader interface

		//Name of the loader. name is provided to the constructor for logic name (not the asset bundle
		//name). "common" for example
		public string Name { get; private set; }

		//Get an asset with a name
		public virtual AssetLoadRequest LoadAsset(string assetName)
		{
			// Refreshed before the cache lookup, so cache hits also keep the bundle from being
			// unloaded.
			_lastAccessTime = Time.time;

			// normalize key/name
			string key = NormalizedKey (assetName);

			// if we hit in the asset dictionary just give it back
			UnityEngine.Object result = TryLoadCachedAsset (assetName, key);
			if (result != null) {
				return new AssetBundleLoadRequest (result);
			}

			// miss. Add result to cache
			result = LoadAndCacheAsset (assetName, key);
			// A null result is still wrapped as finished with no error.
			return new AssetBundleLoadRequest (result);
		}

		/// <summary>
		/// Loads an asset asynchronously.
		/// </summary>
		/// <returns>The asset async.</returns>
		/// <param name="assetName">Asset name.</param>
		public virtual AssetLoadRequest LoadAssetAsync(string assetName) {
			_lastAccessTime = Time.time;
			
			// normalize key/name
			string key = NormalizedKey (assetName);
			
			// if we hit in the asset dictionary just give it back
			UnityEngine.Object result = TryLoadCachedAsset (assetName, key);
			if (result != null) {
				return new AssetBundleLoadRequest (result);
			}
		
			// we don't cache because this is not the "right" way to do this..
			var request = _bundle.LoadAssetAsync(key);
			return new AssetBundleAsyncLoadRequest(request);
		}

		// Loads an asset and adds it to the cache. Returns the loaded result.
		// assetKey is the key to store the asset under, which when loaded from unity converts everything to lower case.
		// assetName is the filename of the asset in the bundle.
		private UnityEngine.Object LoadAndCacheAsset(string assetName, string assetKey)
		{
			// Nothing is cached on this early return, so a later call tries the load again.
			if (_bundle == null || string.IsNullOrEmpty (assetName)) {
				return null;
			}

			// A null load result is stored too. TryLoadCachedAsset then returns null, so the next
			// LoadAsset loads it again, while PreloadAssets skips the key.
			_cachedAssets [assetKey] = _bundle.LoadAsset (assetName);
			return _cachedAssets [assetKey];
		}

		// Tries to load an asset from the cache. Returns the asset or null if not found.
		// assetKey is the key to store the asset under, which when loaded from unity converts everything to lower case.
		// assetName is the filename of the asset in the bundle.
		private UnityEngine.Object TryLoadCachedAsset(string assetName, string assetKey)
		{
			if (!_cachedAssets.ContainsKey (assetKey)) {
				// cache miss. Return null.
				return null;
			}

			// cache hit. Return asset
			return _cachedAssets [assetKey];
		}

		/// <summary>
		/// Preloads the assets in the asset bundle. This is expected to be called by the asset loader using a coroutine.
		/// We yield out each preloaded asset because otherwise the game frame isn't that friendly to other game requests.
		/// </summary>
		/// <returns>The assets.</returns>
		public IEnumerator PreloadAssets () {
			// Ends the coroutine at once if the bundle was already unloaded.
			if (_bundle == null || _cachedAssets == null) {
				yield break;
			}

			// Bundle names are full paths. NormalizedKey reduces them to the same file-name key
			// LoadAsset uses.
			var names = _bundle.GetAllAssetNames();

			foreach(string name in names) {
				if(string.IsNullOrEmpty(name))
					continue;
				
				string key = NormalizedKey(name);
				// Cached keys are skipped without yielding, so only real loads use a step. When
				// two paths share a file name, only the first is loaded.
				if(!_cachedAssets.ContainsKey(key)) {
					LoadAndCacheAsset(name, key);
					// One load per yield, so one asset per frame when run as a coroutine.
					yield return name;
				}
			}

		}


		/// <summary>
		/// Unloads the bundle if it hasn't been accessed in awhile.
		/// Returns true if the bundle was unloaded, false if the bundle has not been unloaded.
		/// </summary>
		public bool UnloadIfNecessary()
		{
			// Example: an unload time of 60 at Time.time 100 gives 40. A bundle last used at 39.5
			// is unloaded; one used at 40 stays.
			float earliestAccessTime = Time.time - AssetManager.Instance.assetCacheUnloadTime;

			if(_lastAccessTime < earliestAccessTime) {
				Unload ();
				return true;
			}
			else{
				return false;
			}
		}

		/// <summary>
		/// Unload this instance, destroying all references to the bundle and causing assets to lose references to it.
		/// </summary>
		public void Unload()
		{
			if (_bundle == null) {
				return;
			}

			// false keeps objects already loaded from the bundle alive, so entries in
			// _cachedAssets keep working after the unload.
			_bundle.Unload (false);
			_bundle = null;
		}

		// we normalize key/name inside this abstraction
		private string NormalizedKey(string assetName) {
			// assetName must not be null, because GetFileName(null) returns null and ToLower would
			// then throw. Files with the same name in different folders collide.
			return Path.GetFileName(assetName).ToLower();
		}
	}

	/// <summary>
	/// Asset bundle loader factory.
	/// </summary>
	public static class AssetBundleLoaderFactory
	{
		public static IAssetLoader MakeAssetBundleLoader(AssetBundle assetBundle, string name) {
			return new AssetBundleLoader(assetBundle, name);
		}
	}
}
