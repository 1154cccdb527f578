using UnityEngine;

namespace Belsavel.Core {
	/// <summary>
	/// This interface is used to track the progress on Asynchronous web service calls that need to be tracked,
	/// signalled with a message and/or dispatched with a callback
	/// </summary>
	/// <description>
	/// Commonly, you need to do something after an asynchronous web service call completes - such as execute a callback,
	/// send a message, or start yielding on some function to maintain your logic flow. This interface exists to provide
	/// a consistent way to track all these asynchronous operations in a standardized manner - so you could write generic
	/// code to handle them. An excellent way to use another design pattern (The Chain of Responsibility), to chain together
	/// logic that needs to last past when a function ends and corresponds with an asynchronous web service call.
	/// </description>
	public interface IAsyncRequest {
		
		/// <summary>
		/// This function tells you whether or not this async request finished.
		/// </summary>
		/// <description>
		/// It will return false in the event that the request does not exist yet in any form.
		/// It will return true if for any reason the requests errors.
		/// </description>
		bool IsFinished { get; }
		
		/// <summary>
		/// This function returns the error that associated with the request, if any was found
		/// </summary>
		/// <description>
		///	An asynchronous request may return a success code - but have embedded error information.
		/// This function loads any such error information and returns it.
		/// If no error was found, this function returns null
		/// </description>
		string Error { get; }

		/// <summary>
		/// This function returns a value between 0.0f and 1.0f to detail how far through the request we are - or 1.0f if its complete.
		/// </summary>
		/// <description>
		///	This function can be used to display a loading bar or otherwise indicate the current progress on a web service call.
		/// </description>
		float Progress { get; }
	}
}
