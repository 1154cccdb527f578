/*
 * Turns a stream of frame-rate samples into a performance tier and tells registered listeners when
 * the tier changes. It averages the last five samples and maps the average to a tier, using
 * thresholds scaled from each tier's numeric value by the target frame rate over 60. It keeps the
 * current tier while the average sits exactly on that tier's threshold. After a change, listeners
 * for the new tier are notified one per incoming sample, in ascending tracking priority.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Belsavel.Core.AppConstants;

namespace Belsavel.PerformanceTracking
{
	public class PerformanceFuzzyHandler
	{
		private const int kSampleCount = 5;
		private const float kBaseFps = 60.0f;
		
		private int _targetFrameRate;
		
		private Dictionary<PerformanceTier, SortedList<IPerformanceListener, int>> _listeners;
		
		private PerformanceTier _lastTier;
		private PerformanceTier _currentTier;
		
		private Queue<float> _fpsSamples = new Queue<float>();
		/// <summary>
		/// int.MaxValue means no notification round is in progress; a tier change resets it to 0.
		/// </summary>
		private int _listenerIndex = int.MaxValue;
		private PerformanceTier[] _tiers = (PerformanceTier[])Enum.GetValues(typeof(PerformanceTier));
		
		/// <summary>
		/// Breaks priority ties by identity hash, so two different listeners with equal priority
		/// can both be keys in a SortedList, which rejects keys that compare equal.
		/// </summary>
		private class TrackingPriorityComparer : IComparer<IPerformanceListener>
		{
			public int Compare(IPerformanceListener e1, IPerformanceListener e2)
			{
				int result = e1.TrackingPriority().CompareTo(e2.TrackingPriority());
				if (result == 0 && !ReferenceEquals(e1, e2))
				{
					result = RuntimeHelpers.GetHashCode(e1).CompareTo(RuntimeHelpers.GetHashCode(e2));
				}
				return result;
			}
		}
		
		public PerformanceFuzzyHandler(int targetFrameRate)
		{
			this._targetFrameRate = targetFrameRate;
			_listeners = new Dictionary<PerformanceTier, SortedList<IPerformanceListener, int>>();
			_lastTier = PerformanceTier.ULTRA;
			_currentTier = PerformanceTier.ULTRA;
		}
		
		public PerformanceTier CurrentTier
		{
			get 
			{
				return this._currentTier;
			}
		}
		
		/// <summary>
		/// A listener is filed under every tier returned by its GetTiers.
		/// </summary>
		public void AddListener(IPerformanceListener listener)
		{
			IComparer<IPerformanceListener> comparer = new TrackingPriorityComparer();
			
			PerformanceTier[] tiers = listener.GetTiers();
			foreach (PerformanceTier tier in tiers)
			{
				if (!_listeners.ContainsKey(tier))
				{
					_listeners[tier] = new SortedList<IPerformanceListener, int>(comparer);
				}
				_listeners[tier].Add(listener, 0);
			}
		}
		
		public void RemoveListener(IPerformanceListener listener)
		{
			PerformanceTier[] tiers = listener.GetTiers();
			foreach (PerformanceTier tier in tiers)
			{
				this._listeners[tier].Remove(listener);
			}
		}
		
		public void UpdateOnTrackPerformance(float frameRate)
		{
			this.UpdateRollingAverage(frameRate);
			
			if (_fpsSamples.Count >= kSampleCount)
			{
				float currentAverage = GetRollingAverage();
				PerformanceTier currentTier = GetTier(currentAverage);
				
				// A change only starts a round: the first listener is called on the next sample
				// that keeps the same tier, and a further change before the round ends restarts it
				// at the new tier.
				if (currentTier != _currentTier) 
				{
					this._lastTier = this._currentTier;
					this._currentTier = currentTier;
					this._listenerIndex = 0;
				} 
				else if (this.ShouldNotifyListener()) 
				{
					_listeners[_currentTier].Keys[_listenerIndex].UpdateOnTierChange(this._lastTier, this._currentTier);
					_listenerIndex++;
				}
			}
		}
		
		public float GetRollingAverage()
		{
			if (_fpsSamples.Count == 0)
			{
				return 0f;
			}
			
			float sum = 0f;
			foreach (float sample in this._fpsSamples)
			{
				sum += sample;
			}
			return sum / _fpsSamples.Count;
		}
		
		private bool ShouldNotifyListener()
		{
			return _listeners.ContainsKey(_currentTier) && _listenerIndex < _listeners[_currentTier].Count;
		}
		
		/// <summary>
		/// Enum.GetValues lists tiers by ascending underlying value. Above the current tier's
		/// threshold, this takes the highest tier whose threshold the rate exceeds; below it, the
		/// lowest tier whose threshold the rate is under.
		/// </summary>
		private PerformanceTier GetTier(float frameRate)
		{
			int belowThreshold = GetThreshold(_currentTier);
			
			if (frameRate > belowThreshold)
			{
				for (int i = _tiers.Length - 1; i >= 0; i--)
				{
					PerformanceTier ourTier = _tiers[i];
					int aboveThreshold = GetThreshold(ourTier);
					
					if (frameRate > aboveThreshold)
					{
						return ourTier;
					}
				}
				return PerformanceTier.DEGENERATE;
			}
			else if (frameRate < belowThreshold)
			{
				foreach (PerformanceTier tier in _tiers)
				{
					int aboveThreshold = GetThreshold(tier);
					if (frameRate < aboveThreshold)
					{
						return tier;
					}
				}
				return PerformanceTier.ULTRA;
			}
			else
			{
				return _currentTier;
			}
		}
		
		private void UpdateRollingAverage(float frameRateSample)
		{
			this._fpsSamples.Enqueue(frameRateSample);
			if (_fpsSamples.Count > kSampleCount)
			{
				_fpsSamples.Dequeue();
			}
		}
		
		/// <summary>
		/// The scaled value is truncated: with a target of 30, a tier valued 40 gets (int)(40 *
		/// 0.5) = 20.
		/// </summary>
		private int GetThreshold(PerformanceTier tier)
		{
			return (int)((int)tier * (_targetFrameRate / kBaseFps));
		}
	}
}
