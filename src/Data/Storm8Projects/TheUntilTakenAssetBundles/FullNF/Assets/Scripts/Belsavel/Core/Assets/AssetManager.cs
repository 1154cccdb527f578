/*
 * Loads game assets by key. A combined manifest maps each key to a loader (bundle) name and an
 * asset path, and loaders are kept by name in a dictionary. Initialize downloads the dependency
 * and location manifests, decodes them on a worker thread and builds the manifest through
 * ThreadEventProcessor; InitializeBeforeLogin builds it at once from Resources. LoadAsset returns
 * a load from a loader that is ready, or queues a DelayedAssetLoadRequest per loader name while a
 * coroutine downloads the bundle and its dependencies. A repeating timer then drops loaders that
 * report they can unload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Formats.Nrbf;
using System.Linq;
using System.Threading;
using Belsavel.Core.GameContext;
using Belsavel.Core.Initialization;
using UnityEngine;

namespace Belsavel.Core
{
	public class AssetManager : Singleton<AssetManager>, IInitializable
	{
		#region Constants
		/// <summary>
		/// PlayerPrefs key set to 1 once the downloaded manifests have been applied in
		/// InternalInitialize.
		/// </summary>
		public const string kHasCachedManifestsKey = "assetManager.hasCachedManifests";

		private const string kResourceBundle = "Manifest/resourceManifest";
		private string kBundleManifestName = "androidBootstrapDependencyManifest";
		private string kServerManifestPath = "Manifest/androidAssetBundleManifest";
		/// <summary>
		/// Name of the downloaded bundle under ContentVersion; the file name below is the TextAsset
		/// read from inside it.
		/// </summary>
		private const string kAssetMetaInfoBundleName = "assetBundleManifest";
		private const string kAssetMetaInfoFileName = "assetBundleManifest.bytes";

		private const string kResourceLoader = "Resources";
		private const string kStreamingData = "StreamingData";
		private const string kPersistentData = "PersistentData";
		/// <summary>
		/// Loader names that IsLoaderFinishedDownloading treats as always downloaded, with no
		/// manifest hash check.
		/// </summary>
		private static readonly HashSet<string> kReservedPaths = new HashSet<string> { kResourceLoader, kStreamingData, kPersistentData };

		/// <summary>
		/// Seconds a second InternalInitialize waits for a running one before it gives up.
		/// </summary>
		private const float kWaitForInitializationTimout = 10f;
		#endregion

		/// <summary>
		/// Stays null until initialization completes, so IsInitialized is false until then.
		/// </summary>
		private AssetManifest _manifest;
		/// <summary>
		/// Loaders by name, filled by AddResourceLoader and AddAssetLoader and pruned by
		/// GarbageCollectLoadedAsset.
		/// </summary>
		private Dictionary<string, IAssetLoader> _assetLoaders;
		/// <summary>
		/// A key here means a LoadAssetBundle coroutine is running for that loader, so later
		/// requests join its list instead of starting another download.
		/// </summary>
		private Dictionary<string, IList<DelayedAssetLoadRequest>> _downloadingAssetLoaders;

		public float assetCacheUnloadTime = 10.0f;
		/// <summary>
		/// Used as both the first delay and the repeat interval of GarbageCollectLoadedAsset.
		/// </summary>
		public float assetGCInterval = 10.0f;
		public bool shouldPreloadDownloadedAssetBundles = true;

		/// <summary>
		/// Hash of the SDV captured by the last Initialize, compared against new SDV values in
		/// HandleOnGameContextUpdated.
		/// </summary>
		private int _sdvHash;
		/// <summary>
		/// When true, a failed dependency manifest download ends InternalInitialize; when false, it
		/// continues with a null bundle manifest.
		/// </summary>
		public bool breakOnManifestLoadFail = false;

		public bool initializeOnStart = false;

		public bool IsInitialized { get { return _manifest != null; } }

		private bool _isInitializing; 
		private bool _hasLoadedServerManifest = false;
		public bool HasLoadedServerManifest { get { return _hasLoadedServerManifest; } }
		public bool InitializedFailed { get { return false; } }

		private string _initializeErrorMessage;
		public string InitializeErrorMessage { get { return _initializeErrorMessage; } }

		private string DependencyManifestUrl
		{
			get
			{
				// For example, ContentVersion "1.2" and OSName "Android" give "1.2/Android", using
				// the platform path separator.
				return Path.Combine(AppConfig.Instance.ContentVersion, DeviceUtils.Instance.OSName);
			}
		}
		private string LocationManifestUrl
		{
			get
			{
				return Path.Combine(AppConfig.Instance.ContentVersion, kAssetMetaInfoBundleName);
			}
		}
		/// <summary>
		/// Starts with an empty delegate so it can be invoked with no null check; being static,
		/// subscribers need no instance.
		/// </summary>
		private static event Action OnServerManifestLoadedHandler = delegate { };
		public static event Action OnServerManifestLoaded
		{
			add { OnServerManifestLoadedHandler += value; }
			remove { OnServerManifestLoadedHandler -= value; }
		}

		#region Unity and Framework Lifecycle Methods
		private void Awake()
		{
			_initializeErrorMessage = string.Empty;
			_assetLoaders = new Dictionary<string, IAssetLoader>();
			_downloadingAssetLoaders = new Dictionary<string, IList<DelayedAssetLoadRequest>>();
			// Removed again in OnDestroy, so a destroyed manager gets no further context updates.
			GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
		}

		private void Start()
		{
			if (initializeOnStart)
			{
				Initialize();
			}
		}

		protected override void OnDestroy()
		{
			UnloadAllAssetBundles();
			GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
			base.OnDestroy();
		}

		/// <summary>
		/// Reinitializes only when the SDV key is among the updated keys, the SDV is non-empty and
		/// its hash differs from the stored _sdvHash.
		/// </summary>
		private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
		{
			if (!updatedKeys.ContainsKey("SystemDataVersion"))
			{
				return;
			}
			string sdv = SystemDataVersion.Instance.SDV;
			if (string.IsNullOrEmpty(sdv))
			{
				return;
			}
			int sdvHash = Animator.StringToHash(sdv);
			if (sdvHash != _sdvHash)
			{
				HandleSdvHashUpdated();
			}
		}
		#endregion

		#region Initialization

		private void HandleSdvHashUpdated()
		{
			// Before the first Initialize an SDV change does nothing; it only restarts an
			// initialization that is done or in progress.
			if (!IsInitialized && !_isInitializing)
			{
				return;
			}
			Initialize();
		}

		public void Initialize()
		{
			// Stored before downloading so a later update with the same SDV does not trigger
			// again; the same hash versions both manifest downloads.
			_sdvHash = Animator.StringToHash(SystemDataVersion.Instance.SDV);
			// Added synchronously, so the Resources loader exists before the manifest arrives.
			AddResourceLoader();
			StartCoroutine(InternalInitialize());
		}

		public void InitializeBeforeLogin()
		{
			AddResourceLoader();
			BootstrapInitialize();
		}

		/// <summary>
		/// Builds the manifest only from files in Resources. Any missing file appends to the error
		/// message and returns with _manifest still null. Unlike InternalInitialize, it never sets
		/// _hasLoadedServerManifest and never raises OnServerManifestLoaded.
		/// </summary>
		private void BootstrapInitialize()
		{
			_initializeErrorMessage = string.Empty;

			AssetBundleManifest bundleManifest = null;

			//Load local bundle manifest
			TextAsset manifestLoader = Resources.Load<TextAsset>(kBundleManifestName);
			if (manifestLoader != null)
			{
				// The dependency manifest is stored as bundle bytes inside a TextAsset;
				// Unload(false) frees the bundle but keeps the loaded AssetBundleManifest object
				// usable.
				AssetBundle asssetBundle = AssetBundle.CreateFromMemoryImmediate(manifestLoader.bytes);
				bundleManifest = asssetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
				asssetBundle.Unload(false);
			}
			else
			{
				string error = "No Manifest";
				_initializeErrorMessage += error;
				return;
			}

			//Load local location manifest
			Dictionary<string, AssetMetaInfo> locationManifest = new Dictionary<string, AssetMetaInfo>();
			TextAsset serverManifestLoader = Resources.Load<TextAsset>(kServerManifestPath);
			if (serverManifestLoader != null)
			{
				locationManifest = DeserializeManifest(serverManifestLoader.bytes);
			}
			else
			{
				string error = "No Manifest";
				_initializeErrorMessage += error;
				return;
			}

			//Load local resource manifest
			TextAsset clientManifestLoader = Resources.Load<TextAsset>(kResourceBundle);
			if (clientManifestLoader == null)
			{
				string error = "No Resource Manifest";
				_initializeErrorMessage += error;
				return;
			}
			Dictionary<string, AssetMetaInfo> resourceManifest = DeserializeManifest(clientManifestLoader.bytes);

			_manifest = AssetManifestFactory.MakeAssetManifest(bundleManifest);
			_manifest.UpdateLocationManifest(locationManifest, resourceManifest);

			InvokeRepeating("GarbageCollectLoadedAsset", assetGCInterval, assetGCInterval);
		}

		/// <summary>
		/// Waits one frame, then checks every half second until the other run clears
		/// _isInitializing or ten seconds pass.
		/// </summary>
		private IEnumerator WaitForInitializationToFinish()
		{
			yield return 0;
			float timeoutTime = Time.time + kWaitForInitializationTimout;
			while (_isInitializing && Time.time < timeoutTime)
			{
				yield return new WaitForSeconds(.5f);
			}
		}

		/// <summary>
		/// Coroutine that downloads the dependency manifest bundle, then the location manifest
		/// bundle, and reads the local resource manifest. Both manifests are decoded on a new
		/// thread, and the result is applied in an action queued on ThreadEventProcessor.
		/// _isInitializing is cleared only inside that action or on the early break.
		/// </summary>
		private IEnumerator InternalInitialize()
		{
			if (_isInitializing)
			{
				yield return StartCoroutine(WaitForInitializationToFinish());
				// Still busy after the timeout: this run quits and leaves the earlier one to
				// finish.
				if (_isInitializing)
				{
					yield break;
				}
			}
			_isInitializing = true;

			_initializeErrorMessage = string.Empty;

			DownloadRequest<AssetBundle> request = DownloadManager.Instance.DownloadAssetBundle(DependencyManifestUrl, _sdvHash);
			yield return StartCoroutine(request);

			AssetBundleManifest bundleManifest = null;
			if (request.DownloadAsset != null)
			{
				AssetBundle manifestBundle = request.DownloadAsset;
				bundleManifest = manifestBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
				manifestBundle.Unload(false);
			}
			else
			{
				string error = "No Manifest";
				if (request.Error != null)
				{
					error = request.Error;
				}
				_initializeErrorMessage += error;
				// With the flag off, bundleManifest stays null and is still passed to
				// AssetManifestFactory later.
				if (breakOnManifestLoadFail)
				{
					_isInitializing = false;
					yield break;
				}
			}

			Dictionary<string, AssetMetaInfo> serverManifest = new Dictionary<string, AssetMetaInfo>();
			DownloadRequest<AssetBundle> assetManifestRequest = DownloadManager.Instance.DownloadAssetBundle(LocationManifestUrl, _sdvHash);
			yield return StartCoroutine(assetManifestRequest);

			// Left null on failure; DeserializeManifest then returns an empty dictionary.
			byte[] serverManifestByteArray = null;
			if (assetManifestRequest.DownloadAsset != null)
			{
				AssetBundle bundle = assetManifestRequest.DownloadAsset;
				TextAsset serverManifestBytes = bundle.LoadAsset<TextAsset>(kAssetMetaInfoFileName);
				serverManifestByteArray = serverManifestBytes.bytes;
				bundle.Unload(false);
			}
			else
			{
				string error = "No Manifest";
				if (assetManifestRequest.Error != null)
				{
					error = assetManifestRequest.Error;
				}
				_initializeErrorMessage += error;
			}

			// Unity objects are read here, on the main thread, and only plain byte arrays are
			// handed to the worker thread.
			TextAsset clientManifestBytes = Resources.Load<TextAsset>(kResourceBundle);
			byte[] clientManifestByteArray = clientManifestBytes.bytes;

			// Captured before the thread starts so the worker can queue its result back through
			// it.
			ThreadEventProcessor processor = ThreadEventProcessor.Instance;
			new Thread(() =>
			{
				serverManifest = DeserializeManifest(serverManifestByteArray);
				Dictionary<string, AssetMetaInfo> clientManifest = DeserializeManifest(clientManifestByteArray);

				// Building the manifest, starting the GC timer, setting the flags and raising the
				// event all happen inside this queued action, after both manifests are decoded.
				processor.AddAction(() =>
				{
					_manifest = AssetManifestFactory.MakeAssetManifest(bundleManifest);
					_manifest.UpdateLocationManifest(serverManifest, clientManifest);
					InvokeRepeating("GarbageCollectLoadedAsset", assetGCInterval, assetGCInterval);

					_hasLoadedServerManifest = true;
					PlayerPrefs.SetInt(kHasCachedManifestsKey, 1);
					_isInitializing = false;
					OnServerManifestLoadedHandler();
				});
			}).Start();
		}

		private void AddResourceLoader()
		{
			// The check keeps a repeated Initialize from replacing a loader that already exists.
			if (!_assetLoaders.ContainsKey(kResourceLoader))
			{
				ResourcesLoader resourcesLoader = new ResourcesLoader(kResourceLoader);
				_assetLoaders[kResourceLoader] = resourcesLoader;
			}
		}
		#endregion

		#region Loading Assets

		/// <summary>
		/// Three outcomes. If the loader and all its dependencies are present, it loads directly.
		/// Otherwise, if download is allowed or the bundle is already downloaded, it returns a
		/// DelayedAssetLoadRequest that is filled once the bundle is loaded. In every other case it
		/// returns an error request.
		/// </summary>
		public AssetLoadRequest LoadAsset(string assetKey, bool downloadIfNecessary = true)
		{
			if (!IsInitialized)
			{
				return CreateAssetLoadRequestError("Trying to load an asset before the asset manager is initialized");
			}
			if (assetKey == null)
			{
				return CreateAssetLoadRequestError("Trying to load a null asset");
			}

			string assetLoaderName = AssetLoaderNameFromAssetKey(assetKey);
			string assetName = AssetPathFromAssetKey(assetKey);

			// A key missing from the manifest makes both lookups null.
			if (assetLoaderName == null || assetName == null)
			{
				return CreateAssetLoadRequestError(string.Format("The asset was not found in the location manifest.\nAsset: {0}", assetKey));
			}

			if (IsLoaderFullyLoaded(assetLoaderName))
			{
				return _assetLoaders[assetLoaderName].LoadAsset(assetName);
			}

			// Even with downloadIfNecessary false, a bundle already in the download manager's
			// cache is still loaded through the delayed path.
			if (downloadIfNecessary || IsLoaderFinishedDownloading(assetLoaderName))
			{
				DelayedAssetLoadRequest request = new DelayedAssetLoadRequest(assetName);
				// Joining the existing list lets one LoadAssetBundle coroutine serve every request
				// for that loader.
				if (_downloadingAssetLoaders.ContainsKey(assetLoaderName)) //Add to loader we're already downloading
				{
					_downloadingAssetLoaders[assetLoaderName].Add(request);
				}
				else //Start to download loader
				{
					_downloadingAssetLoaders[assetLoaderName] = new List<DelayedAssetLoadRequest>();
					_downloadingAssetLoaders[assetLoaderName].Add(request);
					StartCoroutine(LoadAssetBundle(assetLoaderName));
				}
				return request;
			}

			return CreateAssetLoadRequestError(string.Format("Asset is not on client and won't be downloaded.\nAsset:{0}", assetKey));
		}

		public AssetLoadRequest LoadLocalAssetAsync(string assetKey)
		{
			// Use this method exclusively for local assets (i.e. do not need to have downloaded anything first)
			// This method will not throw an error of any kind if you try to load non-local assets
			// (i.e. only assets that are completely in memory will load successfully).
			// No downloading will be done and it will not wait until the asset is downloaded to load into memory first.
			// You can use the AssetLoadRequest 'isFinished' / 'error' API to determine callbacks yourself
			// to determine when something is successfully loaded into memory.

			if (!IsInitialized)
			{
				return CreateAssetLoadRequestError("Trying to load an asset before the asset manager is initialized");
			}
			if (assetKey == null)
			{
				return CreateAssetLoadRequestError("Trying to load a null asset");
			}

			string assetLoaderName = AssetLoaderNameFromAssetKey(assetKey);
			string assetName = AssetPathFromAssetKey(assetKey);

			if (assetLoaderName == null || assetName == null)
			{
				return CreateAssetLoadRequestError(string.Format("The asset was not found in the location manifest.\nAsset: {0}", assetKey));
			}

			// Uses the same test as the direct path in LoadAsset, so only loaders whose
			// dependencies are all present qualify.
			if (!IsLoaderFullyLoaded(assetLoaderName))
			{
				return CreateAssetLoadRequestError(string.Format("The asset was not loaded in memory (not in resources or preloaded).\nAsset: {0}", assetKey));
			}
			
			return _assetLoaders[assetLoaderName].LoadAssetAsync(assetName);
		}

		private AssetLoadRequestError CreateAssetLoadRequestError(string error)
		{
			return new AssetLoadRequestError(error);
		}

		/// <summary>
		/// Fetches a single bundle, with no dependencies and no queue entry, and registers its
		/// loader when done. Returns null when not initialized, for a null name, or when the bundle
		/// is already downloaded (including reserved names).
		/// </summary>
		public AssetLoadRequest CacheLoader(string loaderName)
		{
			if (!IsInitialized || loaderName == null || IsLoaderFinishedDownloading(loaderName))
			{
				return null;
			}
			DownloadRequest<AssetBundle> request = DownloadAssetBundle(loaderName);
			StartCoroutine(LoadDownloadingAsset(loaderName, request));
			return new AssetLoaderDownloadRequest(request);
		}

		#endregion

		#region Asset Bundle Caching

		/// <summary>
		/// Starts a download for each dependency and for the loader itself that has no loader yet,
		/// each through LoadDownloadingAsset, and waits on them as a batch. It then either fills or
		/// cancels every queued request. Removing the queue key at the end lets a later request
		/// start a fresh attempt.
		/// </summary>
		private IEnumerator LoadAssetBundle(string loaderName)
		{
			if (string.IsNullOrEmpty(loaderName))
			{
				yield break;
			}
			//Start downloading all the loaders that we need to have downloaded
			string[] dependentLoaderNames = _manifest.AssetBundleDependencies(loaderName);
			List<IAsyncRequest> requests = new List<IAsyncRequest>(dependentLoaderNames.Length + 1);
			foreach (string dependentLoader in dependentLoaderNames)
			{
				if (!_assetLoaders.ContainsKey(dependentLoader))
				{
					DownloadRequest<AssetBundle> dependentRequest = DownloadAssetBundle(dependentLoader);
					requests.Add(dependentRequest);
					StartCoroutine(LoadDownloadingAsset(dependentLoader, dependentRequest));
				}
			}
			if (!_assetLoaders.ContainsKey(loaderName))
			{
				DownloadRequest<AssetBundle> downloadRequest = DownloadAssetBundle(loaderName);
				StartCoroutine(LoadDownloadingAsset(loaderName, downloadRequest));
				requests.Add(downloadRequest);
			}

			//Wait for our download requests to finish
			BatchAsyncRequest batch = new BatchAsyncRequest(requests);
			yield return StartCoroutine(batch);

			//Load our asset requests now that the loaders have finished
			if (IsLoaderFullyLoaded(loaderName))
			{
				foreach (var request in _downloadingAssetLoaders[loaderName])
				{
					request.DelayedLoadRequest = _assetLoaders[loaderName].LoadAsset(request.AssetName);
				}
			}
			else //there was an error, cancel the waiting requests
			{
				foreach (var request in _downloadingAssetLoaders[loaderName])
				{
					request.CancelRequest();
				}
			}
			_downloadingAssetLoaders.Remove(loaderName);
		}

		private IEnumerator LoadDownloadingAsset(string loaderName, DownloadRequest<AssetBundle> downloadRequest)
		{
			yield return StartCoroutine(downloadRequest);
			// On error no loader is added, so the queued requests for that bundle are cancelled.
			if (downloadRequest.Error == null)
			{
				IAssetLoader loader = AssetBundleLoaderFactory.MakeAssetBundleLoader(downloadRequest.DownloadAsset, loaderName);
				AddAssetLoader(loader);
			}
		}

		public bool IsLoaderFinishedDownloading(string name)
		{
			if (!IsInitialized)
			{
				return false;
			}
			// Reserved names such as Resources are never looked up in the download manager.
			if (kReservedPaths.Contains(name))
			{
				return true;
			}
			if (DownloadManager.Instance.IsAssetBundleDownloaded(name, _manifest.AssetBundleHash(name)))
			{
				return true;
			}
			return false;
		}

		public bool IsAssetDownloaded(string assetName)
		{
			// The key is first mapped to its bundle name through the manifest, then checked like a
			// loader name.
			string loader = AssetLoaderNameFromAssetKey(assetName);
			return IsLoaderFinishedDownloading(loader);
		}

		/// <summary>
		/// Only the names returned by AssetBundleDependencies for this loader are checked; there is
		/// no further recursion here.
		/// </summary>
		private bool IsLoaderFullyLoaded(string name)
		{
			if (!_assetLoaders.ContainsKey(name))
			{
				return false;
			}
			string[] dependentLoaders = _manifest.AssetBundleDependencies(name);
			foreach (var loader in dependentLoaders)
			{
				if (!_assetLoaders.ContainsKey(loader))
				{
					return false;
				}
			}
			return true;
		}

		private DownloadRequest<AssetBundle> DownloadAssetBundle(string assetBundleName)
		{
			// URL and hash both come from the manifest; the hash is passed with the URL to the
			// download manager.
			string url = _manifest.AssetBundleLocationForAssetBundleName(assetBundleName);
			Hash128 hash = _manifest.AssetBundleHash(assetBundleName);
			return DownloadManager.Instance.DownloadAssetBundle(url, hash);
		}

		/// <summary>
		/// Both key lookups return null for a key not in the manifest, which callers report as "not
		/// found".
		/// </summary>
		private string AssetLoaderNameFromAssetKey(string assetKey) //input path/to/UIObject.prefab
		{
			AssetMetaInfo assetMetaInfo = _manifest.AssetMetaInfoForAssetKey(assetKey);
			if (assetMetaInfo != null)
			{
				return assetMetaInfo.bundleName;
			}
			return null;
		}

		private string AssetPathFromAssetKey(string assetKey) //input path/to/UIObject.prefab
		{
			AssetMetaInfo assetMetaInfo = _manifest.AssetMetaInfoForAssetKey(assetKey);
			if (assetMetaInfo != null)
			{
				return assetMetaInfo.assetPath;
			}
			return null;
		}

		/// <summary>
		/// Reads a BinaryFormatter-style NRBF payload whose root is a Dictionary of string to
		/// AssetMetaInfo, walking its KeyValuePairs array record by record. Null input or any
		/// exception gives an empty dictionary; a root of another type gives null.
		/// </summary>
		private Dictionary<string, AssetMetaInfo> DeserializeManifest(byte[] bytes)
		{
			if (bytes == null)
			{
				Debug.Log("AssetManager DeserializeManifest - null bytes passed. (Most likely the asset to deserialize does not exist");
				return new Dictionary<string, AssetMetaInfo>();
			}

			try
			{
				using (Stream stream = new MemoryStream(bytes))
				{
					ClassRecord record = NrbfDecoder.DecodeClassRecord(stream);
					if (!record.TypeNameMatches(typeof(Dictionary<string, AssetMetaInfo>)))
					{
						return null;
					}
					Dictionary<string, AssetMetaInfo> manifest = new Dictionary<string, AssetMetaInfo>();
					// If the member is absent, the result is an empty manifest.
					if (record.HasMember("KeyValuePairs"))
					{
						foreach (ClassRecord pair in ((SZArrayRecord<SerializationRecord>)record.GetArrayRecord("KeyValuePairs")).GetArray())
						{
							ClassRecord info = pair.GetClassRecord("value");
							ClassRecord version = info.GetClassRecord("contentVersion");
							SZArrayRecord<byte> md5 = (SZArrayRecord<byte>)info.GetArrayRecord("md5");
							// A repeated key overwrites the earlier entry. Version parts below
							// zero are dropped: Major 1, Minor 2, Build -1, Revision -1 join to
							// "1.2".
							manifest[pair.GetString("key")] = new AssetMetaInfo(info.GetString("assetName"), info.GetString("assetPath"), info.GetString("bundleName"), info.GetString("bundleLocation"),
								version == null ? null : new Version(string.Join(".", new[] { version.GetInt32("_Major"), version.GetInt32("_Minor"), version.GetInt32("_Build"), version.GetInt32("_Revision") }.Where(part => part >= 0))),
								md5 == null ? null : md5.GetArray());
						}
					}
					return manifest;
				}
			}
			catch (Exception e)
			{
				Debug.LogFormat("AssetManager DeserializeManifest - failed deserialize: {0}", e.Message);
			}

			return new Dictionary<string, AssetMetaInfo>();
		}

		/// <summary>
		/// The loader is registered whether or not preloading is on; the preload coroutine runs
		/// alongside it.
		/// </summary>
		private void AddAssetLoader(IAssetLoader loader)
		{
			if (shouldPreloadDownloadedAssetBundles)
			{
				StartCoroutine(loader.PreloadAssets());
			}
			_assetLoaders[loader.Name] = loader;
		}

		/// <summary>
		/// Called by name through InvokeRepeating. Keys are copied first because removing entries
		/// while enumerating the dictionary would throw.
		/// </summary>
		private void GarbageCollectLoadedAsset()
		{
			if (_assetLoaders != null)
			{
				List<string> keys = new List<string>(_assetLoaders.Keys); //Copy of the keys for safety
				foreach (string name in keys)
				{
					if (_assetLoaders[name].UnloadIfNecessary())
					{
						_assetLoaders.Remove(name);
					}
				}
			}
			// Runs on every tick, even when no loader was removed.
			Resources.UnloadUnusedAssets();
		}
		#endregion

		/// <summary>
		/// Unloads each loader but leaves its entry in _assetLoaders.
		/// </summary>
		private void UnloadAllAssetBundles()
		{
			if (_assetLoaders == null)
			{
				return;
			}
			List<string> keys = new List<string>(_assetLoaders.Keys); //Copy of the keys for safety
			foreach (string name in keys)
			{
				_assetLoaders[name].Unload();
			}
		}
	}
}
