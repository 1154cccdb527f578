/*
 * Adapts a Unity ResourceRequest to AssetLoadRequest by forwarding its completion flag, progress
 * and loaded asset, so callers can yield on it like other requests.
 */
using UnityEngine;
using System;

namespace Belsavel.Core
{
	/// <summary>
	/// Resources async load request.
	/// </summary>
	public class ResourcesAsyncLoadRequest : AssetLoadRequest
	{
		protected ResourceRequest _request = null;

		public ResourcesAsyncLoadRequest(ResourceRequest request)
		{
			_request = request;
		}

		#region implemented abstract members of AssetLoadRequest
		/// <summary>
		/// Always an empty string, never null.
		/// </summary>
		public override string Error { get { return string.Empty; } }
		public override bool IsFinished { get { return _request.isDone; } }
		public override float Progress { get { return _request.progress; } }

		public override T Asset<T>() {
			return _request.asset as T;
		}
		#endregion
	}
}
