/*
 * Tracks how many app requests the user has sent against a cap supplied by a message.
 * AppRequestModel builds an AppRequestLimit and an AppRequestHistory from an AppRequestInfoMessage
 * and exposes the count, cap, cooldown and a reached-limit flag. Until InitWithMessage runs, the
 * default limit's cap is Int32.MaxValue.
 */
using System;
using UnityEngine;

namespace Belsavel.Social
{
    public class AppRequestHistory
    {
        public AppRequestHistory()
        {
        }

        public AppRequestHistory(AppRequestHistoryMessage message)
        {
            LatestTimestamp = message.latestTimestamp;
            NumOfRequests = message.numOfRequests;
        }

        public long LatestTimestamp { get; private set; }
        
        public int NumOfRequests { get; set; }
    }

    public class AppRequestLimit
    {
        public AppRequestLimit()
        {
            MaxLimit = Int32.MaxValue;      
        }

        public AppRequestLimit(AppRequestLimitMessage message)
        {
            // A maxLimit of zero in the message means no cap, so it maps to Int32.MaxValue rather
            // than blocking every request.
            MaxLimit = message.maxLimit == 0 ? Int32.MaxValue : message.maxLimit;
            TimeFrame = message.timeFrame;
            Cooldown = message.cooldown;
        }

        public int MaxLimit { get; private set; }

        public int TimeFrame { get; private set; } // To be used if time based thresholds are needed

        public int Cooldown { get; private set; }
    }

    public class AppRequestModel
    {
        private AppRequestLimit _limits = new AppRequestLimit();
        private AppRequestHistory _history = new AppRequestHistory();

        public AppRequestModel()
        {
        }

        public AppRequestModel(AppRequestInfoMessage message)
        {
            InitWithMessage(message);
        }

        public int CurrentAmount {
            get { return _history.NumOfRequests; }
            // Clamps writes to MaxLimit; with MaxLimit 5, setting 7 stores 5, and HasReachedLimit
            // then becomes true.
            set {
                value = Mathf.Min(MaxLimit, value);
                _history.NumOfRequests = value;
            }
        }

        public int MaxLimit {
            get { return _limits.MaxLimit; }
        }

        public bool HasReachedLimit {
            get { return CurrentAmount >= MaxLimit; }
        }

        public int Cooldown {
            get { return _limits.Cooldown; }
        }

        public void InitWithMessage(AppRequestInfoMessage message)
        {
            // Replaces both objects, so any count set before this call is discarded in favour of
            // the message's history.
            _limits = new AppRequestLimit(message.limits);
            _history = new AppRequestHistory(message.history);
        }

        public override string ToString()
        {
            return string.Format(
                "[AppRequestModel: CurrentAmount={0}, MaxLimit={1}, HasReachedLimit={2}, Cooldown={3}]",
                CurrentAmount, MaxLimit, HasReachedLimit, Cooldown);
        }
    }
}
