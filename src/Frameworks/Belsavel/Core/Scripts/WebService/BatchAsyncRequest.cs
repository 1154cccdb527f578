using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Belsavel.Core {
	
	/// <summary>
	/// This class is an IAsyncRequest that tracks a collection of other IAsyncRequests
	/// </summary>
	/// <description>
	/// This is extremely useful to load a batch of assets - such as in the end of the loading screen -
	/// and avoid artificial stalls and speed bumps during gameplay, yet still clearly communicate progress to the user.
	/// 
	/// In the face of errors, this class captures the first error that it observes, and fast fails.
	/// You can always try again, but you must pass it a new list.
	/// </description>
	public class BatchAsyncRequest: IAsyncRequest, IEnumerator {
		/// <summary>
		/// The list is kept and changed in place: finished requests are removed and an error
		/// empties it.
		/// </summary>
		public BatchAsyncRequest (List<IAsyncRequest> bundleRequests) {
			_error = null;
			_requests = bundleRequests;
		}
		
		/// ----------------------------------------------- Enumerator Logic -----------------------------------------------------
		
		// This allows the load requests to be chained together through a Coroutine
		public object Current {
			get {
				return this;
			}
		}
		
		/// <summary>
		/// With Current returning this, a coroutine can yield the batch and resume each frame until
		/// it has finished.
		/// </summary>
		public bool MoveNext () {
			return !(IsFinished);
		}
		
		public void Reset () {}
		
		/// ----------------------------------------------- Property Accessors ------------------------------------------------
		
		public string Error {
			get {
				UpdateCompletionState ();
				return _error;
			}
		}
		
		public bool IsFinished {
			get {
				// Any error counts as finished.
				if (Error != null) {
					return true;
				}
				UpdateCompletionState ();
				return _requests.Count == 0;
			}
		}
		
		public float Progress {
			get {
				if (IsFinished) {
					return 1.0f;
				}
				
				// Each completed request counts as 1. Two completed plus two pending at 0.5 give
				// 3/4.
				float totalRequestsCount = _requests.Count + _completedRequests;
				float numDone = _completedRequests;
				for (int i = 0; i < _requests.Count; ++i) {
					IAsyncRequest current = _requests[i];
					numDone += current.Progress;
				}
				
				return numDone / totalRequestsCount;
			}
		}
		
		/// ----------------------------------------------- Private Implementation Details ------------------
		
		private void UpdateCompletionState () {
			for (int i=0; i < _requests.Count; i++) {
				IAsyncRequest bundleRequest = _requests[i];
				if (bundleRequest.Error != null) {
					// On the first error, all remaining requests count as completed and are
					// dropped, so Error keeps returning that message.
					_completedRequests += _requests.Count;
					_requests.Clear ();
					_error = bundleRequest.Error;
					break;
				}
				if (bundleRequest.IsFinished) {
					_requests.RemoveAt (i);
					// Step back after RemoveAt so the element shifted into slot i is still
					// checked.
					i--;
					_completedRequests++;
				}
			}
		}
		
		/// ----------------------------------------------- Private Fields -----------------------------------------------
		
		// Note: This is inefficient - But seems to be working well / usable.
		private List<IAsyncRequest> _requests;
		private string _error;
		private int _completedRequests;
	}
}
