/*
 * Downloads content packages one after another once the asset manager's server manifest is loaded.
 * A registered reporter supplies the known and eligible packages, and an optional assistant
 * reorders them. The DownloadPackages coroutine caches each package's unfinished bundles through
 * the AssetManager and counts packages for overall progress. A package counts as downloaded when
 * the loaders of all its bundles have finished. A reporter must be registered before most calls,
 * and Awake must run before StopDownloading because it creates ActiveRequests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Belsavel.Core
{
    public class PackageManager : Singleton<PackageManager>
    {
        /// <summary>
        /// Keyed by package name; holds the request for the package currently being fetched.
        /// </summary>
        Dictionary<string, IAsyncRequest> ActiveRequests { get; set; }
        IPackageReporter Reporter { get; set; }
        IPackageManagerAssistant Assistant { get; set; }

        /// <summary>
        /// The package count of the current run; any nonzero value means a run is in progress.
        /// </summary>
        int TotalPackagesDownloading { get; set; }
        int CompletedDownloadedPackages { get; set; }

        public void RegisterPackageReporter(IPackageReporter reporter)
        {
            Reporter = reporter;
        }


        public void RegisterPackageManagerAssistant(IPackageManagerAssistant assistant)
        {
            Assistant = assistant;
        }

        /// <summary>
        /// Ignored while a run is active or before the server manifest has loaded; the
        /// manifest-loaded event calls this again later.
        /// </summary>
        public void StartDownloading()
        {
            if (IsDownloading() || !AssetManager.Instance.HasLoadedServerManifest)
            {
                return;
            }
            StopDownloading();
            StartCoroutine("DownloadPackages");
        }

        /// <summary>
        /// Stops the coroutine by its string name, which works because StartDownloading started it
        /// by name, then resets every counter.
        /// </summary>
        public void StopDownloading()
        {
            StopCoroutine("DownloadPackages");
            ActiveRequests.Clear();
            CompletedDownloadedPackages = 0;
            TotalPackagesDownloading = 0;
        }
        
        public void AddPackageNameAndStartDownloading(string packageName)
        {
            Reporter.AddPackageToEligibleDownloads(packageName);
            StartDownloading();
        }

        public bool IsDownloading()
        {
            return TotalPackagesDownloading > 0;
        }

        /// <summary>
        /// Counts packages, not bytes: 1 of 4 done gives 0.25, and with no run in progress it
        /// reports 1.
        /// </summary>
        public float Progress()
        {
            if (TotalPackagesDownloading == 0)
            {
                return 1f;
            }

            return ((float)CompletedDownloadedPackages)/TotalPackagesDownloading;
        }

        /// <summary>
        /// An unknown name reads as not downloaded.
        /// </summary>
        public bool IsDownloaded(string packageName)
        {
            return Reporter.Packages.ContainsKey(packageName) && IsDownloaded(Reporter.Packages[packageName]);
        }

        public bool IsDownloaded(IPackage package)
        {
            return PackageDownloadProgress(package) >= 1;
        }

        public bool IsDownloading(string packageKey) 
        {
            return Reporter.Packages.ContainsKey(packageKey) && IsDownloading(Reporter.Packages[packageKey]);
        }
        
        public bool IsDownloading(IPackage p) 
        {
            return ActiveRequests.ContainsKey(p.Name);
        }

        public float PackageDownloadProgress(string packageKey)
        {
            if (Reporter.Packages.ContainsKey(packageKey))
            {
                return PackageDownloadProgress(Reporter.Packages[packageKey]);
            }

            return 0f;
        }

        /// <summary>
        /// The fraction of bundles whose loader has finished: 2 of 3 gives about 0.67, and a
        /// package with no bundles counts as fully downloaded.
        /// </summary>
        public float PackageDownloadProgress(IPackage package)
        {
            if (package.Bundles.IsEmpty())
            {
                return 1;
            }

            var assetManager = AssetManager.Instance;

            var numBundlesDownloaded = 0;

            for (var i = 0; i < package.Bundles.Count; i ++)
            {
                var bundle = package.Bundles[i];
                if (assetManager.IsLoaderFinishedDownloading(bundle))
                {
                    numBundlesDownloaded++;
                }
            }
            
            return ((float)numBundlesDownloaded)/package.Bundles.Count;
        }

        public bool PackageExists(string packageName)
        {
            return Reporter.Packages.ContainsKey(packageName);
        }

        IEnumerator DownloadPackages()
        {
            // The eligible packages are captured once at the start; packages that become eligible
            // during the run are caught by the check after the loop.
            IList<IPackage> packagesToDownload = Reporter.PackagesEligibleForDownload.Values.ToList();
            var requestedPackages = new List<IPackage>(packagesToDownload);

            if (Assistant != null)
            {
                packagesToDownload = Assistant.PrioritizePackages(packagesToDownload);    
            }
            

            TotalPackagesDownloading = packagesToDownload.Count;
            CompletedDownloadedPackages = 0;
            for (var i = 0; i < packagesToDownload.Count; i++)
            {
                var package = packagesToDownload[i];
                // Packages that were already downloaded and packages that failed both count as
                // completed, so progress reaches 1 even when errors occur.
                if (!IsDownloaded(package))
                {

                    var request = StartDownloadingPackage(package);
                    ActiveRequests[package.Name] = request;
                    // Waits until the batch request for this package's bundles has finished.
                    yield return StartCoroutine(request);

                    if (request.Error != null)
                    {
                        UnityEngine.Debug.LogWarningFormat("Failed package {0} with error {1}", package.Name, request.Error);
                    }

                }
                CompletedDownloadedPackages+= 1;
                ActiveRequests.Remove(package.Name);
            }
            // StopDownloading resets the counters so that the restart does not return early on
            // IsDownloading.
            var morePackages = Reporter.PackagesEligibleForDownload.Values.Any(p => !requestedPackages.Contains(p));
            StopDownloading();
            if (morePackages)
            {
                StartDownloading();
            }
        }

        /// <summary>
        /// Requests only bundles whose loaders have not finished and skips null loaders; a package
        /// with no pending bundles gets a batch over an empty list.
        /// </summary>
        BatchAsyncRequest StartDownloadingPackage(IPackage package)
        {
            var assetManager = AssetManager.Instance;
            var loaders = new List<IAsyncRequest>();
            for (var i = 0; i < package.Bundles.Count; i++)
            {
                var bundle = package.Bundles[i];
                if (!assetManager.IsLoaderFinishedDownloading(bundle))
                {
                    var request = assetManager.CacheLoader(bundle);  
                    if (request != null)
                    {
                        loaders.Add(request);
                    }
                }
            }

            return new BatchAsyncRequest(loaders);
        }

        void OnServerManifestLoaded()
        {
            StartDownloading();
        }

        /// <summary>
        /// Creates ActiveRequests and subscribes to the manifest event; OnDestroy removes the
        /// handler.
        /// </summary>
        void Awake()
        {
            ActiveRequests = new Dictionary<string, IAsyncRequest>();
            AssetManager.OnServerManifestLoaded += OnServerManifestLoaded;
        }

        protected override void OnDestroy()
        {
            AssetManager.OnServerManifestLoaded -= OnServerManifestLoaded;
        }
    }
}
