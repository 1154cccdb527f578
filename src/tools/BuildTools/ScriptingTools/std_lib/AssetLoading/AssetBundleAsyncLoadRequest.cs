using UnityEngine;
using System;

namespace Belsavel.Core
{
	/// <summary>
	/// Asset bundle async load request. This wraps a request for loading an asset from an async version of the asset bundle.
	/// </summary>
	public class AssetBundleAsyncLoadRequest : AssetLoadRequest
	{
		public AssetBundleAsyncLoadRequest(AssetBundleRequest request)
		{
			AssetRequest = request;
		}

		protected AssetBundleRequest AssetRequest { get; set; }

		#region implemented abstract members of AssetLoadRequest
		/// <summary>
		/// Always null, so a failed or missing load shows only as a null result from
		/// Asset&lt;T&gt;.
		/// </summary>
		public override string Error { get { return null; } }
		public override bool IsFinished { get { return AssetRequest.isDone; } }
		public override float Progress { get { return AssetRequest.progress; } }

		public override T Asset<T>() {
			// Null both when nothing was loaded and when the asset is not a T.
			return AssetRequest.asset as T;
		}
		#endregion
	}
}
