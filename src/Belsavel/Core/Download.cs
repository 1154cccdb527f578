/*
 * Wraps one WWW request so a coroutine can wait on it and then read the result as a typed asset.
 * The constructor only stores the URL; StartRequest builds the request through the overridable
 * CreateRequest, and Dispose releases it. Started and canceled states are bits in one mask, and a
 * separate flag records disposal. MoveNext stays true until the request is finished, so Unity's
 * StartCoroutine can wait on it frame by frame.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Belsavel.Core {
    public class Download : IDisposable, IEnumerator {
        private const string kCanceledError = "This request was canceled";
        private const string kDisposedError = "This request has been disposed, and should not be accessed.";

        /// <summary>
        /// These bits are combined in _requestStateMask, so a download can be both started and
        /// canceled.
        /// </summary>
        const int kCanceledBit = 0x1;
        const int kStartedBit = 0x2;
        
        private bool _disposed;
        private int _requestStateMask;
        private string _url;
        private WWW _request;
        
        public Download(string url) {
            _url = url;
            _disposed = false;
        }

        public string Url {
            get { return _url; }
        }

        public WWW Request {
            get { return _request; }
        }

        /// <summary>
        /// Canceling disposes the request, so a canceled download has no Request and reports 1 to
        /// show it is done, while a download that never started reports 0.
        /// </summary>
        public float Progress {
            get { 
                if (Request != null)
                {
                    return Request.progress;
                }
                else if (IsCanceled) 
                {
                    return 1.0f;   
                }
                return 0; 
            }
        }

        /// <summary>
        /// After Dispose without a cancel the request is null, so this reads false again; results
        /// must be read before disposal.
        /// </summary>
        public bool IsFinished {
            get { return IsCanceled || (Request != null && Request.isDone); }
        }

        public bool IsStarted {
            get { return (_requestStateMask & kStartedBit) != 0; }
        }
        
        public bool IsCanceled
        {
            get { return (_requestStateMask & kCanceledBit) != 0; }
        }

        /// <summary>
        /// Cancel is checked first because CancelRequest also disposes; the disposed message
        /// appears only when disposal happened without a cancel.
        /// </summary>
        public string Error {
            get {
                if (IsCanceled)
                {
                    return kCanceledError;
                }
                else if (Request != null)
                {
                    return Request.error;
                }
                else if (_disposed)
                {
                    return kDisposedError;
                }
                return null;
            }
        }

        public void StartRequest() {
            if (!_disposed) {
                _request = CreateRequest(Url);
                _requestStateMask |= kStartedBit;
            } else {
                Debug.LogWarningFormat("Trying to start a disposed download request: {0}", Url);
            }
        }

        public void CancelRequest() {
            Dispose();
            _requestStateMask |= kCanceledBit;
        }
        
        protected virtual WWW CreateRequest(string url) {
            return new WWW(url);
        }

        /// <summary>
        /// Returns null unless the download finished without a cancel or an error. Only
        /// AssetBundle, byte[], Texture2D (the non-readable copy) and AudioClip are recognized, and
        /// any other type gives null.
        /// </summary>
        public T GetAsset<T>() where T : class {
            if (!IsFinished || IsCanceled || (this.Error != null)) return null;
            
            var assetType = typeof(T);

            if (assetType.Equals(typeof(AssetBundle))) return this.Request.assetBundle as T;
            if (assetType.Equals(typeof(byte[]))) return this.Request.bytes as T;
            if (assetType.Equals(typeof(Texture2D))) return this.Request.textureNonReadable as T;
            if (assetType.Equals(typeof(AudioClip))) return this.Request.audioClip as T;
            
            return default(T);   
        }

        #region IEnumerator
        public object Current  
        { 
            get { return null; }
        }
        
        /// <summary>
        /// Returns true while unfinished, with Current null, so StartCoroutine(download) resumes
        /// each frame until the request is done or canceled.
        /// </summary>
        public bool MoveNext()
        {
            return !this.IsFinished;
        }
        
        public void Reset()
        {
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// A second call finds Request already null and only sets the flag again; afterwards
        /// StartRequest just logs a warning.
        /// </summary>
        public void Dispose()
        {
            if (Request != null) {
                Request.Dispose();
                _request = null;
            }
            _disposed = true;
        }
        #endregion
    }
}
