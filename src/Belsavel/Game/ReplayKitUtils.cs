// Stand-in for iOS ReplayKit behind the company's wrapper: no recorder on this platform, nothing is recorded.
using UnityEngine;

namespace Belsavel.Game
{
	public static class ReplayKitUtils
	{
		/// <summary>
		/// These flags carry session state between the static calls; a recording is kept only when
		/// StopRecording runs with discard false.
		/// </summary>
		private static bool _isRecording;
		private static bool _hasRecording;

		public static bool IsReplayKitAvailable(int levelId)
		{
			// Requires both the recorder check, which returns false here, and a level id at or
			// above AppConstants.MinLevelForReplayKit.
			return IsRecorderAvailable() && levelId >= AppConstants.Instance.MinLevelForReplayKit;
		}

		public static bool IsCurrentlyRecording()
		{
			return _isRecording;
		}

		public static void StartRecording(bool enableMicrophone)
		{
			// IsRecorderAvailable always returns false, so this call returns before any flag
			// changes.
			if (!IsRecorderAvailable() || _isRecording)
			{
				return;
			}

			_isRecording = true;
			_hasRecording = false;
		}

		public static void StopRecording(bool discard)
		{
			if (!_isRecording)
			{
				return;
			}

			_isRecording = false;
			_hasRecording = !discard;
		}

		/// <summary>
		/// Clears both flags whether or not a recording was running.
		/// </summary>
		public static void StopAndDiscardRecording(bool restoreAudio)
		{
			_isRecording = false;
			_hasRecording = false;
		}

		public static void DiscardRecording()
		{
			_hasRecording = false;
		}

		public static void ShowReplayPreview()
		{
			if (!_hasRecording)
			{
				Debug.Log("ReplayKitUtils: no recording to preview");
			}
		}

		private static bool IsRecorderAvailable()
		{
			return false;
		}
	}
}
