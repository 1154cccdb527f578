/*
 * Wraps an object already in hand as a load request that is finished from creation, with no error
 * and full progress, so a coroutine yielding on it resumes at once.
 */
using UnityEngine;
using System;

namespace Belsavel.Core
{
	/// <summary>
	/// Asset bundle load request. Represents a loaded asset or error.
	/// </summary>
	public class AssetBundleLoadRequest : AssetLoadRequest
	{
		public AssetBundleLoadRequest(UnityEngine.Object obj)
		{
			Obj = obj;
		}

		protected UnityEngine.Object Obj { get; private set; }

		#region implemented abstract members of AssetLoadRequest

		public override string Error {
			get {
				return null;
			}
		}

		public override bool IsFinished {
			get {
				return true;
			}
		}

		public override float Progress {
			get {
				return 1.0f;
			}
		}

		/// <summary>
		/// The as cast yields null when the stored object is null or not a T.
		/// </summary>
		public override T Asset<T> ()
		{
			return Obj as T;
		}

		#endregion
	}
}
