/*
 * Times named loads with stopwatches and queues a LoadTimeEventMessage for each one that is ended
 * or times out. StartTimer begins a stopwatch under a key and launches a cleanup coroutine that
 * periodically records and drops any timer running longer than maxLoadTrackingTime. EndTimer
 * records and drops a timer normally, and FlushData hands over and clears the queued records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Belsavel.Core;
using Belsavel.PerformanceTracking.ChangeEvents;

namespace Belsavel.PerformanceTracking
{
	public class LoadTimeTracker : MonoBehaviour
	{
		[Tooltip("Unit: Seconds")]
		public float maxLoadTrackingTime = 60;

		private const float kMinTimerCleanup = 10;
		private const float cleanupTime = 0.1f;

		private Dictionary<string, Stopwatch> _timers = new Dictionary<string, Stopwatch>();

		[SerializeField]
		[ReadOnlyAttribute]
		private List<LoadTimeEventMessage> _loadTimeData = new List<LoadTimeEventMessage>();

		private bool _cleaningTimers;

		/// <summary>
		/// Disabling stops the cleanup coroutine and discards running timers and unflushed records;
		/// the component's enabled state gates CanStartTimer.
		/// </summary>
		public void SetEnableLoadTimeTracking (bool enabled)
		{
			if (!enabled)
			{
				this.StopLoadTimeTracking();
			}
			this.enabled = enabled;
		}
		
		private void StopLoadTimeTracking()
		{
			this.StopAllCoroutines();
			this._timers.Clear();
			this._loadTimeData.Clear();
			this._cleaningTimers = false;
		}
		
		public bool HasData()
		{
			return this._loadTimeData.Count > 0;
		}

		/// <summary>
		/// A key already being timed can't be restarted until it is ended or times out.
		/// </summary>
		public bool CanStartTimer (string key)
		{
			if (!isActiveAndEnabled)
			{ 
				return false;
			}
			return !_timers.ContainsKey(key);
		}
		
		public bool StartTimer(string key)
		{
			if (!CanStartTimer (key))
			{
				return false;
			}

			Stopwatch timer = new Stopwatch();
			timer.Start();
			_timers[key] = timer;

			StartCleanUpTimersIfNecessary();

			return true;
		}

		public bool CanEndTimer (string key)
		{
			return _timers.ContainsKey(key);
		}
		
		/// <summary>
		/// CanEndTimer ignores the enabled state, so a running key can be ended at any time.
		/// Elapsed time is read before the stopwatch stops.
		/// </summary>
		public bool EndTimer(string key)
		{
			if (!CanEndTimer (key))
			{
				return false;
			}
			Stopwatch timer = _timers[key];
			CollectData(key, timer.ElapsedMilliseconds);
			timer.Stop();
			_timers.Remove(key);
			return true;
		}

		private void StartCleanUpTimersIfNecessary()
		{
			if (!_cleaningTimers)
			{
				StartCoroutine (CleanUpTimers());
			}
		}

		/// <summary>
		/// Runs while any timer exists. Keys are copied to an array first because entries are
		/// removed during the pass.
		/// </summary>
		private IEnumerator CleanUpTimers()
		{
			_cleaningTimers = true;
			while (_timers.Count > 0)
			{
				// With the default 60 s limit, the wait is max(30, 10) = 30 s, so a timeout can be
				// recorded up to half the limit late.
				float timerStep = CleanupWaitTime();
				yield return new WaitForSeconds(timerStep);
				float startTime = Time.time;
				string[] ids = new string[_timers.Keys.Count];
				_timers.Keys.CopyTo(ids, 0);
				foreach (string id in ids)
				{
					Stopwatch timer = _timers[id];
					if (timer.Elapsed.TotalSeconds > this.maxLoadTrackingTime)
					{
						CollectData(id, timer.ElapsedMilliseconds, true);
						_timers.Remove(id);
					}
					if (Time.time - startTime > cleanupTime)
					{
						break;
					}
				}
			}
			_cleaningTimers = false;
		}

		private float CleanupWaitTime() 
		{
			return Mathf.Max(this.maxLoadTrackingTime/2f, kMinTimerCleanup);
		}
	
		private void CollectData(string id, long timePassedMilliSec, bool timedOut = false)
		{
			// Sets the HasLaunchedBefore flag when it reads false, so only the record that finds
			// it unset is marked as first launch.
			bool isFirstLaunch = false;
			if (!PlayerPrefsX.GetBool("HasLaunchedBefore"))
			{
				PlayerPrefsX.SetBool("HasLaunchedBefore", true);
				isFirstLaunch = true;
			}
			this._loadTimeData.Add(new LoadTimeEventMessage(id, timePassedMilliSec, timedOut, isFirstLaunch));
		}
		
		/// <summary>
		/// Returns an empty array when nothing is queued.
		/// </summary>
		public LoadTimeEventMessage[] FlushData()
		{
			LoadTimeEventMessage[] data = new LoadTimeEventMessage[this._loadTimeData.Count];
			this._loadTimeData.CopyTo(data);
			this._loadTimeData.Clear();
			
			return data;
		}
	}
}
