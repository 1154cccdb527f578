/*
 * Public entry point for HTTP downloads. It builds a URL from a set or environment-derived base,
 * wraps it in a Download or AssetBundleDownload, and hands it to a DownloadsContainer that caps
 * how many run at once. Each caller gets a DownloadRequest that reads status and the typed asset
 * from the shared Download, or a DownloadRequestError when the bundle path is empty. Pausing stops
 * this manager from starting queued downloads, but new downloads can still be queued.
 */
using UnityEngine;
using Belsavel.Core.Initialization;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core.AssetManagement;
using Belsavel.Core;
using System;

namespace Belsavel.Core {
    /// <summary>
    /// A typed, read-only view of a Download that a coroutine can yield on; several views can share
    /// one Download when the container merges requests for the same URL.
    /// </summary>
    public class DownloadRequest<T> : IEnumerator, IAsyncRequest where T : class {
        private Download _download;

        public DownloadRequest(Download download) {
            _download = download;
        }

        public virtual string Error {
            get { 
                return _download.Error;
            }
        }

        public virtual T DownloadAsset {
            get { 
                return _download.GetAsset<T>();
            }
        }

        public virtual bool IsFinished {
            get { return _download.IsFinished; }
        }

        public virtual float Progress {
            get { return _download.Progress; }
        }

        #region IEnumerator
        public object Current  
        { 
            get { return null; }
        }

        public virtual bool MoveNext()
        {
            return _download.MoveNext();
        }

        public void Reset()
        {
        }
        #endregion
    }

    /// <summary>
    /// A request that has already failed: its Download is null, so every member that would touch it
    /// is overridden to report finished, progress 1, the given error and no asset.
    /// </summary>
    public class DownloadRequestError<T> : DownloadRequest<T> where T : class {
        private string _errorMessage;

        public DownloadRequestError(string errorMessage) : base(null) {
            _errorMessage = errorMessage;
        }

        public override string Error {
            get { 
                return _errorMessage;
            }
        }

        public override T DownloadAsset {
            get { 
                return default(T);
            }
        }

        public override bool IsFinished {
            get { return true; }
        }

        public override float Progress {
            get { return 1f; }
        }

        /// <summary>
        /// Returning false ends the enumeration at once, so a coroutine waiting on this request
        /// continues without waiting for any download.
        /// </summary>
        public override bool MoveNext()
        {
            return false;
        }
        
    }

    public class DownloadManager : Singleton<DownloadManager> {
        /// <summary>
        /// Awake passes this to the container as the limit on concurrent downloads.
        /// </summary>
        const int kDefaultMaxActiveDownloads = 2;
        const string kDefaultBaseUrl = "";
        const int kDefaultVersion = 1;
        private bool _isPaused;
        private DownloadsContainer _downloads;

        [SerializeField]
        string _baseUrl;

        public bool IsPaused { get { return _isPaused; } }

        public int MaxActiveDownloads {
            get { return kDefaultMaxActiveDownloads;  }
        }

        public string ContentUrl {
            get {
                var appConfig = AppConfig.Instance;
                var os = DeviceUtils.Instance.OSName;
                string hostname = string.Empty;

                if (appConfig.Environment == AppConfig.BuildEnvironment.WORKING_QA)
                {
                    hostname = appConfig.GameName + ".working.qa.contenthost.example/images/";
                }
                else if (appConfig.Environment == AppConfig.BuildEnvironment.PROD)
                {
                    hostname = "static.contenthost.example/" + appConfig.GameName + "/images/";
                }
                else
                {
                    hostname = appConfig.Host + "/images/";
                }
                return ("https://" + hostname + os);
            }
        }

        /// <summary>
        /// When nothing is set, this falls back to ContentUrl and keeps that value, so later
        /// environment changes are not picked up; assigning null or empty makes it rebuild on the
        /// next read.
        /// </summary>
        public string BaseUrl {
            get {
                if (string.IsNullOrEmpty(_baseUrl))
                {
                    _baseUrl = ContentUrl;
                }
                return _baseUrl;
            }
            set {
                _baseUrl = value;
            }
        }

        /// <summary>
        /// Must run before any download call, because _downloads is created here and QueueDownload
        /// uses it.
        /// </summary>
        void Awake() {
            _downloads = gameObject.GetOrAddComponent<DownloadsContainer>();
            _downloads.MaxActiveDownloads = this.MaxActiveDownloads;
        }

        /// <summary>
        /// Spaces are the only characters escaped, as %20; with useBasePath false the path must
        /// already be a full URL.
        /// </summary>
        public DownloadRequest<T> DownloadAsset<T>(string fullPathToAsset, bool useBasePath = true) where T : class {          
            string url = fullPathToAsset;
            
            if (useBasePath)
            {
                url = CombineUrl(BaseUrl, fullPathToAsset);
            }
            url = url.Replace(" ","%20");
            var download = new Download(url);
            return QueueDownload<T>(download);
        }

        /// <summary>
        /// Downloads a bundle keyed by version; an empty path returns an error request at once
        /// instead of queuing anything.
        /// </summary>
        public DownloadRequest<AssetBundle> DownloadAssetBundle(string fullPathToAssetBundle, int version = kDefaultVersion) {
            if (string.IsNullOrEmpty(fullPathToAssetBundle))
            {
                return new DownloadRequestError<AssetBundle>("Path is empty");
            }
            string url = CombineUrl(BaseUrl, fullPathToAssetBundle);
            url = url.Replace(" ","%20");
            var download = new AssetBundleDownload(url, version);
            return QueueDownload<AssetBundle>(download);
        }

        public DownloadRequest<AssetBundle> DownloadAssetBundle(string fullPathToAssetBundle, Hash128 hash) {
            if (string.IsNullOrEmpty(fullPathToAssetBundle))
            {
                return new DownloadRequestError<AssetBundle>("Path is empty");
            }
            string url = CombineUrl(BaseUrl, fullPathToAssetBundle);
            url = url.Replace(" ","%20");
            var download = new AssetBundleDownload(url, hash);
            return QueueDownload<AssetBundle>(download);
        }

        /// <summary>
        /// Joins with exactly one slash: base .../ios/ and path /a/b.bundle give
        /// .../ios/a/b.bundle, and an empty base returns the path unchanged.
        /// </summary>
        private static string CombineUrl(string baseUrl, string path) {
            if (string.IsNullOrEmpty(baseUrl)) return path;
            return baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
        }

        /// <summary>
        /// Queues first and then tries to start, so the new download can begin within this call if
        /// a slot is free and nothing is paused.
        /// </summary>
        DownloadRequest<T> QueueDownload<T>(Download download) where T : class {
            var downloadRequest = _downloads.QueueDownload<T>(download);
            StartNextDownload();
            return downloadRequest;
        }

        public bool IsAssetBundleDownloaded(string assetBundleName, Hash128 hash) {
            return Caching.IsVersionCached(assetBundleName, hash);
        }

        public void PauseDownloading() {
            _isPaused = true;
        }

        public void ResumeDownloading() {
            _isPaused = false;
            StartNextDownload();
        }

        /// <summary>
        /// The pause check covers only starts made here; DownloadsContainer also starts queued
        /// downloads itself whenever an active one finishes.
        /// </summary>
        void StartNextDownload() {
            if (this.IsPaused) return;

            _downloads.StartNextDownload();
        }
    }
}
