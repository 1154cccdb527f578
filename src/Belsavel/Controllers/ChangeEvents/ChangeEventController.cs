/*
 * Queues game change events with consecutive version numbers, sends them to the server, and
 * recovers when a send fails or the app is paused or closed. Events pass through the pre-submit
 * hooks into ChangeEvents. When attached to a blocking request they move as a batch into
 * PendingChangeEvents, which is cleared or put back when StormAPI reports success or error. Only
 * one batch is in flight at a time, because nothing new is attached while PendingChangeEvents is
 * non-empty. Both queues are merged and written to a protobuf file in the persistent data path,
 * and RestoreCachedChangeEvents reads them back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core.API;
using Belsavel.Core.Protobuf;
using Belsavel.Core.GameContext;


namespace Belsavel.Core.ChangeEvents
{
    public class ChangeEventController : Singleton<ChangeEventController> {

        public enum OfflineCacheUpdateMode
        {
            UpdateOnAdd,
            UpdateOnFlush
        }

        public  GameContextController           gameContext = null;
        public  bool                            disableCECache = false;
        /// <summary>
        /// UpdateOnAdd saves the user and the event cache after every added event; UpdateOnFlush
        /// saves them only when a flush finds events to send.
        /// </summary>
        public  OfflineCacheUpdateMode          offlineCacheUpdateMode = OfflineCacheUpdateMode.UpdateOnAdd;
        public List<IChangeEventPreCommitHook>  preSubmitHooks;
        public  bool                            cantSendOnTimer = false;
        /// <summary>
        /// Seconds after the last send or login before Update triggers a flush; every piggyback
        /// attempt and every flush that goes out resets the timer.
        /// </summary>
        public float changeEventTimerInterval   = 20.0f;

        public ChangeEventQueue          ChangeEvents { get; private set; }
        /// <summary>
        /// Events already attached to an outgoing request and waiting for its result; empty means
        /// nothing is in flight.
        /// </summary>
        public ChangeEventQueue          PendingChangeEvents { get; private set; }

        private ProtobufCache<ChangeEventMessageList> _changeEventCache;

        /// <summary>
        /// Set once the queues get a starting version from the server or the cache; until then
        /// CacheChangeEvents writes nothing.
        /// </summary>
        private bool _hasBeenInitialized = false;
        private bool _hasLoggedIn        = false;
        private float _lastSendChangeEventTime = 0.0f;

        private GameContextObserver _observer = null;

        string CachePath
        {
            get
            {
                return Application.persistentDataPath + "/changeEvents.pb";
            }
        }

        /// <summary>
        /// Both events start with an empty delegate so they can be raised without a null check.
        /// </summary>
        public static event StormAPI.APIRequestCallback OnSyncError = delegate { };
        public static event Action OnWillSendChangeEvents = delegate { };

        void Awake()
        {
            // Without a game context Awake stops before creating the queues or subscribing to any
            // event.
            if (gameContext == null)
            {
                Debug.LogWarning("Game Context not attached to Change Event Controller", this);
                return;
            }

            _observer                  = gameObject.AddComponent<GameContextObserver>();
            _observer.propertyName     = "ChangeEventVersion";            
            _observer.provider         = gameContext;
            _observer.Subscribe();
            
            // Both queues start at version 1 until a server or cached version resets them.
            ChangeEvents               = new ChangeEventQueue(1);
            PendingChangeEvents        = new ChangeEventQueue(1);
            _changeEventCache          = new ProtobufCache<ChangeEventMessageList>(CachePath);
            // Any hooks assigned before Awake are replaced by this empty list, so hooks must be
            // added afterwards.
            preSubmitHooks = new List<IChangeEventPreCommitHook>();
           
            GameContextController.OnGameContextUpdatedFromServer += GameContextUpdatedFromServer;
            StormAPI.OnAPIRequestSuccess         += HandleAPIRequestSuccess;
            StormAPI.OnAPIRequestError           += HandleAPIRequestError;
            LoginController.OnLoginSuccess       += HandleLoginRequestSuccess;

        }

        void Update()
        {
            SendChangeEventOnTimerInterval();
        }

        protected override void OnDestroy()
        {
            GameContextController.OnGameContextUpdatedFromServer -= GameContextUpdatedFromServer;
            StormAPI.OnAPIRequestSuccess         -= HandleAPIRequestSuccess;
            StormAPI.OnAPIRequestError           -= HandleAPIRequestError;
            LoginController.OnLoginSuccess       -= HandleLoginRequestSuccess;
            
            // Writes queued and pending events to disk before teardown so
            // RestoreCachedChangeEvents can bring them back.
            CacheChangeEvents();

            base.OnDestroy();
        }

        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                // On pause the events are cached first, then a flush is requested with
                // synchronousFlush set.
                CacheChangeEvents();
                FlushChangeEvents(true);
            }
        }

        public void AddChangeEvent(IChangeEvent changeEvent)
        {
            var editedChangeEvent = changeEvent;
            // Hooks run in list order, each receiving the previous hook's result and the version
            // the event is about to get.
            foreach (var hook in preSubmitHooks)
            {
                editedChangeEvent = hook.EditChangeEventBeforeSubmit(editedChangeEvent, ChangeEvents.NextChangeEventVersion);
            }

            ChangeEvents.AddChangeEvent(editedChangeEvent);
            // The game context is given the version that the queue's AddChangeEvent has just
            // written into the event.
            gameContext.UpdateChangeEventVersion(editedChangeEvent.ChangeEventMessage.version);

            if (offlineCacheUpdateMode == OfflineCacheUpdateMode.UpdateOnAdd)
            {
                GameContextController.SaveUserToOfflineCache();
                CacheChangeEvents();
            }
        }

        public void PiggybackChangeEventsOntoRequestMessage<T>(T requestMessage) where T : IAPIRequest
        {
            // The send timer resets on every call, even one that attaches no events.
            _lastSendChangeEventTime = Time.time;

            // Skips when there is nothing to send or an earlier batch is still waiting for its
            // response.
            if (ChangeEvents.IsEmpty || !PendingChangeEvents.IsEmpty)
            {
                return;
            }

            if (!requestMessage.RequestMessage.IsBlockingCall) return;

            OnWillSendChangeEvents();

            // Example: ChangeEvents holding v5 and v6 becomes the pending batch v5-v6, and
            // ChangeEvents restarts empty at v7 so numbering continues.
            PendingChangeEvents = new ChangeEventQueue(ChangeEvents);
            ChangeEvents = new ChangeEventQueue(ChangeEvents.NextChangeEventVersion);
            requestMessage.RequestMessage.changeEvents = PendingChangeEvents.GetSelfDescribedMessageList();
        }

        public void CacheChangeEvents()
        {
            if (!_hasBeenInitialized) return;

            // Pending events are written before current ones and renumbered from the pending base;
            // example: pending v5, v6 and current v7 are cached as 5, 6, 7.
            var listToCache = new ChangeEventQueue(PendingChangeEvents.BaseChangeEventVersion);
            listToCache.AddEventsFromQueue(PendingChangeEvents);
            listToCache.AddEventsFromQueue(ChangeEvents);
            var changeEventsToCache = new ChangeEventMessageList(listToCache.ToArray());

            if (!disableCECache)
            {
                _changeEventCache.WriteToCache(changeEventsToCache);
            }
        }

        public void RestoreCachedChangeEvents()
        {
            if (!_changeEventCache.CacheExists()) return;

            var cachedChangeEvents = _changeEventCache.ReadFromCache();
            if (cachedChangeEvents != null)
            {
                var changeEventArray = cachedChangeEvents.GetChangeEventList();
                if (changeEventArray.Length > 0)
                {
                    // Both queues restart at the first cached version and the events are re-added
                    // without renumbering, so cached versions are kept and the context gets the
                    // last one.
                    ResetQueuesWithChangeEventVersion(changeEventArray[0].ChangeEventMessage.version);

                    uint version = 0;
                    foreach (IChangeEvent changeEvent in changeEventArray)
                    {
                        ChangeEvents.AddChangeEventWithoutVersionChange(changeEvent);
                        version = changeEvent.ChangeEventMessage.version;
                    }
                    gameContext.UpdateChangeEventVersion(version);
                }
            }

            // The file is deleted after any read, including one that returned null or no events,
            // so a cache is restored at most once.
            ClearChangeEventCache();
        }

        public void ClearChangeEventCache()
        {
            if (_changeEventCache.CacheExists())
            {
                _changeEventCache.DeleteCache();
            }
        }

        public void HandleAPIRequestSuccess(IAPIRequest request, ResponseMessage response)
        {
            // Any successful request empties the in-flight batch; ResetPendingChangeEvents also
            // sets the context version.
            ResetPendingChangeEvents();
        }

        public void HandleAPIRequestError(IAPIRequest request, ResponseMessage response)
        {
            // A CallResultError on a blocking request is handled as the server rejecting the
            // change events; any other error puts the pending batch back.
            bool isChangeEventSyncError = (response.ErrorMessage.errorType == ErrorMessage.ErrorType.CallResultError) && request.RequestMessage.IsBlockingCall;
            if (isChangeEventSyncError)
            {
                var gameContextMessage = ProtobufMessage.Deserialize<GameContextMessage>(response.gameContext);
                // The queues restart just after the version in the response's game context,
                // dropping everything queued locally, unless that version is 0.
                ResetQueuesWithServerChangeEventVersion(gameContextMessage.ChangeEventVersion);

                Debug.LogWarning("TODO: Sync Error Dialog");
                OnSyncError(request, response);
            }
            else
            {
                RequeuePendingEventsBeforeLastRequest();
            }
        }

        public void HandleLoginRequestSuccess(IAPIRequest request, ResponseMessage response)
        {
            // Login enables timed sending and starts the interval from now.
            _hasLoggedIn = true;
            _lastSendChangeEventTime = Time.time;
        }

        private void RequeuePendingEventsBeforeLastRequest()
        {
            // Example: pending v5, v6 (base 5) and current v7 become ChangeEvents v5, v6, v7 with
            // base 5, then pending is emptied at base 5.
            var tempQueue = new ChangeEventQueue(ChangeEvents);
            ChangeEvents = new ChangeEventQueue(PendingChangeEvents);
            ChangeEvents.AddEventsFromQueue(tempQueue);

            ResetPendingChangeEvents();
        }

        private void ResetPendingChangeEvents()
        {
            PendingChangeEvents = new ChangeEventQueue(ChangeEvents.BaseChangeEventVersion);
            // The context version is set one below the next unsent event; for example, base 7 sets
            // 6.
            gameContext.UpdateChangeEventVersion(ChangeEvents.BaseChangeEventVersion-1);
        }

        private void GameContextUpdated(GameContextObserver.GameContextUpdatedArgs args)
        {
            uint serverChangeEventVersion = (uint)args.value;
            ResetQueuesWithServerChangeEventVersion(serverChangeEventVersion);

            // The observer is destroyed after its first update, so this reset happens once.
            Destroy(_observer);
            _observer = null;
            _hasBeenInitialized              = true;
        }

        private void GameContextUpdatedFromServer(Dictionary<string, object> gameContextData)
        {
            if (gameContextData.ContainsKey("ChangeEventVersion"))
            {
                // The stored value must be a boxed uint, since this unboxing cast throws for any
                // other type.
                CheckForServerVersionMismatch((uint)gameContextData["ChangeEventVersion"]);
            }
        }

        private void ResetQueuesWithChangeEventVersion(uint changeEventVersion)
        {
            PendingChangeEvents        = new ChangeEventQueue(changeEventVersion);
            ChangeEvents               = new ChangeEventQueue(changeEventVersion);
            _hasBeenInitialized        = true;
        }

        private void ResetQueuesWithServerChangeEventVersion(uint serverChangeEventVersion)
        {
            // A server version of 0 leaves the queues unchanged; for example, 6 makes both queues
            // start at 7.
            if (serverChangeEventVersion <= 0) return;

            //cev + 1, becase server sends last event seen on client
            ResetQueuesWithChangeEventVersion(serverChangeEventVersion + 1);
        }

        private void CheckForServerVersionMismatch(uint serverChangeEventVersion)
        {
            //serverChangeEventVersion + 1, becase server sends last event seen on client
            serverChangeEventVersion = serverChangeEventVersion + 1;
            // Example: server version 6 becomes 7, dropping queued events v5 and v6 and keeping v7
            // onward.
            ChangeEvents.DiscardChangeEventsBeforeVersion(serverChangeEventVersion);
        }

        private void SendChangeEventOnTimerInterval()
        {
            if (_hasLoggedIn == false) { return; }
            if (cantSendOnTimer) return;
            // With the default 20-second interval, a last send at 100 s flushes on the first frame
            // after 120 s; if the flush finds nothing to send the timer is not reset, so the check
            // repeats each frame.
            if (Time.time - _lastSendChangeEventTime > changeEventTimerInterval)
            {
                FlushChangeEvents();
            }
        }

        public void FlushChangeEvents()
        {
            FlushChangeEvents(false);
        }

        public void FlushChangeEvents(bool synchronousFlush)
        {
            if (ChangeEvents.IsEmpty || !PendingChangeEvents.IsEmpty) return;

            // In UpdateOnFlush mode the cache is written before the login check, so events reach
            // disk even while logged out.
            if (offlineCacheUpdateMode == OfflineCacheUpdateMode.UpdateOnFlush)
            {
                GameContextController.SaveUserToOfflineCache();
                CacheChangeEvents();
            }

            // If we're not logged in, we pretty much can't send change events, so just return
            if (!_hasLoggedIn) return;

            _lastSendChangeEventTime = Time.time;
            StormAPI.Instance.PerformRequest<ApplyChangesMessage>(synchronousFlush);
        }

        //DEBUG
        public void DebugAddChangeEvents()
        {
            // Builds two sample events and queues them through AddChangeEvent, so hooks,
            // versioning and caching apply as for real events.
            var newEvent = new DevicePerformanceStatsChangeEventMessage();
            newEvent.averageFrameRate  = 24;
            newEvent.frameRateDeviation = 0;
            newEvent.numberOfSamples   = 5;
            newEvent.zoomLevel         = 50;

            TapOnCellChangeEventMessage anotherNewEvent = new TapOnCellChangeEventMessage(1);

            AddChangeEvent(anotherNewEvent);
            AddChangeEvent(newEvent);
        }

        public void DebugSubmitChangeEvents()
        {
            StormAPI.Instance.PerformRequest<ApplyChangesMessage>();
        }

        public void DebugForceSyncError()
        {
            // Queues an event built with -1 arguments and submits at once instead of waiting for
            // the timer.
            var ev = new SkipQuestTaskChangeEventMessage(-1, -1, -1);
            AddChangeEvent(ev);

            DebugSubmitChangeEvents();
        }

        public void DebugForceSDVUpdate()
        {
            StormAPI.Instance.PerformRequest<DebugForceSDVUpdateMessage>();
        }
    }
}
