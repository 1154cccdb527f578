using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

namespace Belsavel.Core
{
    /// <summary>
    /// Updates every registered billboard at most once per interval. Newly registered billboards
    /// are also updated in their first frame.
    /// </summary>
    public class BillboardManager : Singleton<BillboardManager>
    {
        /// <summary>
        /// Throttle interval in milliseconds. It is checked once per LateUpdate, so at 30 fps
        /// updates land about every 66 ms.
        /// </summary>
        int kUpdateIntervalMs = 45;
        
        private HashSet<IBillboard> _billboards;
        private HashSet<IBillboard> _recentlyAddedBillboards;
        private Stopwatch _timer;

        void Awake()
        {
            _billboards = new HashSet<IBillboard>();
            _recentlyAddedBillboards = new HashSet<IBillboard>();
            _timer = new Stopwatch();
        }

        public void RegisterBillboard(IBillboard billboard)
        {
            // Add returns false for a billboard already present, so it is neither queued again nor
            // allowed to restart the timer.
            if (!_billboards.Add(billboard))
            {
                return;
            }

            _recentlyAddedBillboards.Add(billboard);

            // If this is the first billboard, start the timer
            if (_billboards.Count == 1)
            {
                _timer.Reset();
                _timer.Start();
            }
        }

        public void UnregisterBillboard(IBillboard billboard)
        {
            _billboards.Remove(billboard);

            // If we can remove a billboard and the count is 0, stop the timer
            if (_billboards.Count == 0)
            {
                _timer.Stop();
            }
        }

        void LateUpdate()
        {   
            if (_timer.ElapsedMilliseconds > kUpdateIntervalMs)
            {
                // The full pass already covers the new billboards, and clearing the queue avoids
                // updating them twice this frame.
                UpdateBillboards();
                _recentlyAddedBillboards.Clear();
            }

            // Billboard will be out of sync until the first update occurs
            // which update immeadiately
            if (_recentlyAddedBillboards.Count > 0)
            {
                // A newly registered billboard is oriented in the same frame instead of waiting
                // for the next interval.
                UpdateRecentlyAddedBillboards();
                _recentlyAddedBillboards.Clear();
            }
        }

        private void UpdateBillboards()
        {
            // UpdateBillboard must not register or unregister during this loop, because changing a
            // HashSet while it is enumerated throws.
            var iterator = _billboards.GetEnumerator();

            // Update all billboards
            while (iterator.MoveNext())
            {
                IBillboard billboard = iterator.Current;
                billboard.UpdateBillboard();
            }

            // The timer restarts after the pass, so each interval is measured from the end of the
            // previous update.
            _timer.Reset();
            _timer.Start();
        }

        private void UpdateRecentlyAddedBillboards()
        {
            var iterator = _recentlyAddedBillboards.GetEnumerator();

            // Update recently added billboards
            while (iterator.MoveNext())
            {
                IBillboard billboard = iterator.Current;
                billboard.UpdateBillboard();
            }
        }

        private IEnumerator UpdateBillboardDelayed(IBillboard billboard)
        {
            // Update the billboard at the end of each of the next fifteen frames to makesure objects
            // are pooled and animators have started
            for (int i = 0; i < 15; i++)
            {
                yield return new WaitForEndOfFrame();
                billboard.UpdateBillboard();
            }
        }
    }
}
