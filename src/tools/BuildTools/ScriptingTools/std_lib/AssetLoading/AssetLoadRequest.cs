using System;
using System.Collections;
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.Core
{
	/// <summary>
	/// Asset load request base class for async loading of concrete assets.
	/// This class inherits from IEnumerator so that it can be yielded on for async operations
	/// Defines the interface all other requests must implement
	/// </summary>
	public abstract class AssetLoadRequest : IEnumerator, IAsyncRequest
	{
		/// <summary>
		/// Yielding null makes a Unity coroutine wait one frame per step.
		/// </summary>
		public object Current { get { return null; } } // IEnumerator yield return

		/// <summary>
		/// A coroutine keeps stepping while this is true, so yielding on a request waits until
		/// IsFinished.
		/// </summary>
		public bool MoveNext() { return !IsFinished; } // IEnumerator continuation

		/// <summary>
		/// Nothing to rewind, because completion comes from the wrapped request.
		/// </summary>
		public void Reset() {} // IEnumerator reset

		public abstract float Progress { get; } // progress for async requests
		public abstract bool IsFinished { get; } // true when request is done
		public abstract string Error { get; } // Load error details for a failed request

		// interface for accessing loaded assets. Invalid before IsFinished == true
		public abstract T Asset<T>() where T : class;
	}

	/// <summary>
	/// Finished load request that carries only an error message.
	/// </summary>
	public class AssetLoadRequestError : AssetLoadRequest
	{
		/// <summary>
		/// Returned unchanged as Error. Asset&lt;T&gt; is always null, and a coroutine waiting on
		/// this resumes on its first step.
		/// </summary>
		private string _errorMessage;

		public AssetLoadRequestError(string errorMessage)
		{
			_errorMessage = errorMessage;
		}

		public override T Asset<T>() {
			return null;
		}

		public override string Error {
			get { return _errorMessage; }
		}

		public override bool IsFinished {
			get { return true; }
		}

		public override float Progress {
			get { return 1.0f; }
		}
	}
}

/// <summary>
/// Declared outside the namespace. Only AssetBundle can be requested from it; any other T gives
/// null even after the download finishes.
/// </summary>
public class AssetLoaderDownloadRequest : AssetLoadRequest
{
	public AssetLoaderDownloadRequest(DownloadRequest<AssetBundle> downloadRequest)
	{
		DownloadRequest = downloadRequest;
	}

	DownloadRequest<AssetBundle> DownloadRequest { get; set; }

	// IEnumerator<AssetRequest> rewrites but otherwise can just forward call to asset
	public override string Error {
		get { return DownloadRequest.Error; }
	}

	public override bool IsFinished {
		get { return DownloadRequest.IsFinished; }
	}

	public override float Progress {
		get { return DownloadRequest.Progress; }
	}

	public override T Asset<T>() {
		// Exact type match, so asking for a base type such as UnityEngine.Object also gives null.
		if(typeof(T).Equals(typeof(AssetBundle))) {
			return DownloadRequest.DownloadAsset as T;
		} else {
			return null;
		}
	}
}
