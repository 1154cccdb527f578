/*
 * Samples the frame rate at a fixed interval while enabled and keeps running statistics: a
 * minimum, an incrementally updated mean and variance, and a histogram of sample counts and
 * seconds per frame-rate bucket. SetEnableFPSTracking starts or stops the sampling coroutine. Each
 * sample is also raised on the static OnTrackPerformance event, and FlushData packs the statistics
 * into an FPSSampleMessage and then resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.PerformanceTracking.ChangeEvents;

namespace Belsavel.PerformanceTracking
{
	public class FPSTracker : MonoBehaviour
	{
		public delegate void PerformanceTrackingCallback (float frameRate);
		/// <summary>
		/// The empty default handler lets the event be raised without a null check.
		/// </summary>
		public static event PerformanceTrackingCallback OnTrackPerformance = delegate (float frameRate) {};

		public bool IsFPSTrackingEnabled { get; private set; }

		/// <summary>
		/// Bucket edges are built from these fields only when the bucket maps are empty, at Awake
		/// or after a reset.
		/// </summary>
		public float timeBetweenSamples = 5;
		public int minFrameRateSampleBucket = 15;
		public int maxFrameRateSampleBucket = 45;
		public int frameRateSampleBucketStep = 5;

		/// <summary>
		/// Edge of the top bucket, which catches every rate above the largest configured edge up to
		/// this value.
		/// </summary>
		private const int kMaxFrameRateSample = 1000;
		
		[ReadOnlyAttribute, SerializeField] 
		private int _samplesTaken = 0;
		
		[ReadOnlyAttribute, SerializeField] 
		private float _frameRateAverage = 0f;  // 0 to (Inf) frames/sec
		
		[ReadOnlyAttribute, SerializeField] 
		private float _frameRateMin = float.MaxValue;
		
		/// <summary>
		/// Running sum of squared deviations, Welford style; dividing it by the sample count gives
		/// the variance.
		/// </summary>
		[ReadOnlyAttribute, SerializeField]
		private float _frameRateVarianceSum = 0f;
		
		private int _frameLastSampleTaken = 0;
		private float _timeLastSampleTaken = 0;
		
		protected SortedDictionary<int, int> _frameRateCounts = new SortedDictionary<int, int>();  // 0 to 1000 frames/sec
		protected SortedDictionary<int, float> _frameRateTimes = new SortedDictionary<int, float>();  // 0 to 1000 frames/sec

		void Awake()
		{
			InitFrameSamples();
		}
		
		public void SetEnableFPSTracking (bool enabled)
		{
			if (this.IsFPSTrackingEnabled != enabled) 
			{
				if (enabled) 
				{
					this.StartTracking ();
				} else 
				{
					this.StopTracking();
				}
			}
		}

		public void ResetTracking()
		{
			this._samplesTaken = 0;
			this._frameRateVarianceSum = 0f;
			this._frameRateAverage = 0f;
			this._frameRateMin = int.MaxValue;
			this._frameRateCounts = new SortedDictionary<int, int>();
			this._frameRateTimes = new SortedDictionary<int, float>();
			this.InitFrameSamples();
			this.UpdateSampleTakenMetaInfo();
		}
		
		private void StopTracking()
		{
			this.IsFPSTrackingEnabled = false;
			this.ResetTracking();
			StopAllCoroutines();
		}
		
		/// <summary>
		/// Stopping first clears the statistics and coroutines, so a second sampling coroutine
		/// never runs alongside the first.
		/// </summary>
		private void StartTracking() 
		{
			if (IsFPSTrackingEnabled) 
			{
				this.StopTracking();
			}
			this.IsFPSTrackingEnabled = true;
			StartCoroutine(TakeSamples());
		}
		
		public bool HasData()
		{
			return this._samplesTaken > 0;
		}
		
		/// <summary>
		/// Stamps the start first, so the first interval is measured from here rather than from an
		/// older stamp.
		/// </summary>
		public IEnumerator TakeSamples() 
		{
			UpdateSampleTakenMetaInfo();
			yield return new WaitForSeconds(this.timeBetweenSamples);
			
			while (IsFPSTrackingEnabled) 
			{
				TakeSample();
				yield return new WaitForSeconds(this.timeBetweenSamples);
			}
		}
		
		/// <summary>
		/// Frames over real seconds since the last stamp, so 300 frames in 5 s gives 60. When no
		/// frame has passed, it returns without restamping, so the next sample covers the longer
		/// span.
		/// </summary>
		public void TakeSample() 
		{
			int framesPassed = Time.frameCount - this._frameLastSampleTaken;
			float secondsPassed = Time.realtimeSinceStartup - this._timeLastSampleTaken;
			if (framesPassed == 0) return;
			
			float fps = framesPassed / secondsPassed;
			
			this._samplesTaken += 1;
			
			this.UpdateFrameRateStats(fps);
			
			this.IncrementFrameRateCounts(fps, secondsPassed);
			
			this.UpdateSampleTakenMetaInfo();

			OnTrackPerformance(fps);
		}
		
		private void UpdateSampleTakenMetaInfo() 
		{
			this._timeLastSampleTaken = Time.realtimeSinceStartup;
			this._frameLastSampleTaken = Time.frameCount;
		}
		
		/// <summary>
		/// Incremental mean and variance: samples 30 then 40 give averages 30 then 35. The variance
		/// sum grows by (40 - 30) * (40 - 35) = 50, for a deviation of sqrt(50 / 2) = 5.
		/// </summary>
		private void UpdateFrameRateStats(float frameRate) 
		{
			if (frameRate < this._frameRateMin)
			{
				this._frameRateMin = frameRate;
			}
			
			float currentAverage = this._frameRateAverage;
			this._frameRateAverage += (frameRate - this._frameRateAverage) / this._samplesTaken;
			
			this._frameRateVarianceSum += (frameRate - currentAverage) * (frameRate - this._frameRateAverage);
		}
		
		/// <summary>
		/// Keys iterate in ascending order, so the sample lands in the lowest bucket whose edge is
		/// at least the rate; rates above 1000 land nowhere.
		/// </summary>
		private void IncrementFrameRateCounts(float frameRate, float seconds)
		{
			foreach (int bucketRate in this._frameRateCounts.Keys) 
			{
				if (frameRate <= bucketRate) 
				{
					this._frameRateCounts[bucketRate] += 1;
					this._frameRateTimes[bucketRate] += seconds;
					break;
				}
			}
		}
		
		/// <summary>
		/// With the defaults 15, 5 and 45, the edges are 20, 25, 30, 35, 40, 45 and 1000, so the
		/// first bucket also holds every rate below 15.
		/// </summary>
		private void InitFrameSamples() 
		{
			if (this._frameRateCounts.Count == 0) 
			{
				for (int i = this.minFrameRateSampleBucket + this.frameRateSampleBucketStep; i <= this.maxFrameRateSampleBucket; i += this.frameRateSampleBucketStep)
				{
					this._frameRateCounts[i] = 0;
					this._frameRateTimes[i] = 0;
				}
				this._frameRateCounts[kMaxFrameRateSample] = 0;
				this._frameRateTimes[kMaxFrameRateSample] = 0;
			}
		}
		
		/// <summary>
		/// Returns null when there are no samples. The bucket arrays are filled, in ascending edge
		/// order, only when both maps have the same count.
		/// </summary>
		public FPSSampleMessage FlushData()
		{
			if (_samplesTaken <= 0)
			{
				return null;
			}
			FPSSampleMessage data = new FPSSampleMessage();
			data.fpsAvg = _frameRateAverage;
			data.fpsMin = _frameRateMin;
			data.fpsStdDeviation = FrameRateStdDeviation();
			if (this._frameRateCounts.Count == this._frameRateTimes.Count)
			{
				data.fpsBuckets = new int[this._frameRateCounts.Count];
				data.fpsBucketCounts = new int[this._frameRateCounts.Count];
				data.fpsBucketTimes = new float[this._frameRateCounts.Count];
				int index = 0;
				foreach (int bucket in this._frameRateCounts.Keys)
				{
					data.fpsBuckets[index] = bucket;
					data.fpsBucketCounts[index] = _frameRateCounts[bucket];
					data.fpsBucketTimes[index] = _frameRateTimes[bucket];
					index++;
				}
			}
			// reset it after reading data
			this.ResetTracking();
			return data;
		}
		
		/// <summary>
		/// Population deviation, dividing by the sample count rather than by count minus one.
		/// </summary>
		private float FrameRateStdDeviation() 
		{
			if (this._samplesTaken == 0)
			{
				return 0f;
			}
			return Mathf.Sqrt(this._frameRateVarianceSum / this._samplesTaken);
		}
	}
}
