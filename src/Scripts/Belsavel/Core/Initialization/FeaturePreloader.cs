/*
 * Tracks the loading progress of a set of feature objects and reports when all have finished. On
 * Awake it finds an IProgressNotifier on each listed GameObject, records its progress starting at
 * 0, and subscribes to its progress and completion events. Each progress update republishes the
 * average as a fraction and as percent text. Each completion marks that feature as 1 and checks
 * whether the average has reached 1. On finishing it removes the preload canvas, unsubscribes,
 * sets IsFinishedLoading, raises OnFeaturesFinishedLoading and drops the progress map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Belsavel.Core.Initialization
{
    public class FeaturePreloader : MonoBehaviour
    {
        #region Events

        [System.Serializable]
        public class ProgressEvent : UnityEvent<float>
        {
        }

        [System.Serializable]
        public class ProgressPercentEvent : UnityEvent<string>
        {
        }

        [System.Serializable]
        public class LoadCompleteEvent : UnityEvent
        {
        }

        public ProgressEvent OnFeatureProgressUpdated = new ProgressEvent();
        public ProgressPercentEvent OnFeatureProgressPercentUpdated = new ProgressPercentEvent();
        public LoadCompleteEvent OnFeaturesFinishedLoading = new LoadCompleteEvent();

        #endregion

        #region Editor Variables

        public GameObject[] preloadedFeatures;
        public Canvas preloadCanvas;

        #endregion

        /// <summary>
        /// Maps each notifier to its latest progress; null before Awake and after loading finishes.
        /// </summary>
        private Dictionary<IProgressNotifier, float> _progressMap;

        #region Public Properties

        public float TotalProgress
        {
            get
            {
                // Returns 0 once the map has been dropped after finishing, so IsFinishedLoading,
                // not this value, tells whether loading is done.
                if (_progressMap == null)
                {
                    return 0;
                }
                // No notifiers counts as fully loaded, so a preloader with nothing to track
                // finishes at the end of Awake.
                if (_progressMap.Count == 0)
                {
                    return 1;
                }
                float totalProgress = 0;
                foreach (float featureProgress in _progressMap.Values)
                {
                    totalProgress += featureProgress;
                }
                // A plain average that weights each feature equally; for example, 0.5 and 1.0 give
                // 0.75.
                totalProgress /= _progressMap.Count;
                return totalProgress;
            }
        }

        public bool IsFinishedLoading { get; private set; }

        #endregion

        #region Private Methods

        private void Awake()
        {
            SubscribeToProgressNotifierEvents();
        }

        private void OnDestroy()
        {
            UnsubscribeFromProgressNotifierEvents();
            CleanupPreloadUI();
        }

        private void SubscribeToProgressNotifierEvents()
        {
            IsFinishedLoading = false;
            _progressMap = new Dictionary<IProgressNotifier, float>();
            foreach (GameObject gameObject in preloadedFeatures)
            {
                if (gameObject == null)
                {
                    continue;
                }
                var progressNotifier = gameObject.GetComponent<IProgressNotifier>();
                if (progressNotifier == null)
                {
                    continue;
                }
                // Each notifier may appear only once, because Add throws on a repeated key, as
                // happens when the same object is listed twice.
                _progressMap.Add(progressNotifier, 0);
            }
            foreach (var progressNotifier in _progressMap.Keys)
            {
                progressNotifier.ProgressUpdatedEvent += HandleProgressUpdatedEvent;
                progressNotifier.ProgressCompleteEvent += HandleProgressCompleteEvent;
            }
            CheckForFeaturesFinishedLoading();
        }

        private void UnsubscribeFromProgressNotifierEvents()
        {
            if (_progressMap == null)
            {
                return;
            }
            foreach (var progressNotifier in _progressMap.Keys)
            {
                if (progressNotifier == null)
                {
                    continue;
                }
                progressNotifier.ProgressUpdatedEvent -= HandleProgressUpdatedEvent;
                progressNotifier.ProgressCompleteEvent -= HandleProgressCompleteEvent;
            }
        }

        private void CleanupPreloadUI()
        {
            if (preloadCanvas != null)
            {
                Destroy(preloadCanvas.gameObject);
            }
        }

        private void CheckForFeaturesFinishedLoading()
        {
            // Apart from the call in Awake, only completion events reach this check, so a progress
            // update of 1 with no completion event doesn't finish loading.
            if (TotalProgress < 1)
            {
                return;
            }

            CleanupPreloadUI();
            UnsubscribeFromProgressNotifierEvents();
            
            IsFinishedLoading = true;
            OnFeaturesFinishedLoading.Invoke();
            // Dropped after the event, so listeners of OnFeaturesFinishedLoading still read a
            // TotalProgress of 1.
            _progressMap = null;
        }

        private void HandleProgressUpdatedEvent(IProgressNotifier sender, float featureProgress)
        {
            _progressMap[sender] = featureProgress;

            OnFeatureProgressUpdated.Invoke(TotalProgress);
            // The n0 format rounds to a whole number, so 0.756 becomes "76 %".
            OnFeatureProgressPercentUpdated.Invoke((TotalProgress*100).ToString("n0") + " %");
        }

        private void HandleProgressCompleteEvent(IProgressNotifier sender)
        {
            // The completed notifier is unsubscribed at once, so later events from it can't change
            // its recorded 1.
            sender.ProgressUpdatedEvent -= HandleProgressUpdatedEvent;
            sender.ProgressCompleteEvent -= HandleProgressCompleteEvent; 
            _progressMap[sender] = 1;
            CheckForFeaturesFinishedLoading();
        }

        #endregion
    }
}
