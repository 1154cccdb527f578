/*
 * Runs queued downloads as coroutines with at most MaxActiveDownloads in flight, and merges a
 * request for a URL that is already pending or active into the existing Download. A finished
 * download is removed from the bookkeeping, frees its slot for the next queued one, and is
 * disposed one frame later.
 */
using UnityEngine;
using Belsavel.Core.Initialization;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core.AssetManagement;
using Belsavel.Core;
using System;

namespace Belsavel.Core.AssetManagement {
    public class DownloadsContainer : MonoBehaviour {
        Queue<Download> _pendingDownloads = new Queue<Download>();
        HashSet<Download> _activeDownloads = new HashSet<Download>();
        Dictionary<string, Download> _downloads = new Dictionary<string, Download>();

        public int MaxActiveDownloads { get; set; }

        /// <summary>
        /// A duplicate URL returns a new view of the existing Download and drops the one passed in;
        /// once the first download finishes and leaves _downloads, the same URL downloads again.
        /// </summary>
        public DownloadRequest<T> QueueDownload<T>(Download download) where T : class {
            if (_downloads.ContainsKey(download.Url)) {
                return new DownloadRequest<T>(_downloads[download.Url]);
            }

            _downloads[download.Url] = download;
            _pendingDownloads.Enqueue(download);
            return new DownloadRequest<T>(download);
        }

        public bool StartNextDownload() {
            bool startedDownload = false; 
            // StartCoroutine runs ProcessDownload up to its first yield at once, so the download
            // joins _activeDownloads before the count is checked again.
            while (_activeDownloads.Count < this.MaxActiveDownloads && _pendingDownloads.Count > 0) {
                var request = _pendingDownloads.Dequeue();
                StartCoroutine(ProcessDownload(request));
                startedDownload = true;
            }
            return startedDownload;
        }

        IEnumerator ProcessDownload(Download download) {
            _activeDownloads.Add(download);
            download.StartRequest();
            yield return StartCoroutine(download);

            if (download.Error != null) 
            { 
                Debug.LogWarningFormat("Download {0} failed:\n{1}", download.Url, download.Error);
            }
            
            _activeDownloads.Remove(download);
            _downloads.Remove(download.Url);
            StartNextDownload();
            // Waiting one frame keeps the result readable for coroutines resumed by this
            // completion, before Dispose clears the request.
            yield return 0;
            download.Dispose();
        }
    }
}
