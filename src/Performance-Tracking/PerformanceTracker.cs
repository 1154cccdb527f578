/*
 * Switches performance tracking on and off. While tracking is on, it packs FPS and load-time data
 * into a change event each time change events are about to be sent. Awake finds or adds the
 * tracker components on the same GameObject, applies the serialized start-up setting, and
 * registers itself as the shared instance kept across scene loads. Later updates to the app
 * constants can switch tracking again.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.AppConstants;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.GameContext;
using Belsavel.PerformanceTracking.ChangeEvents;
using UnityEngine;

namespace Belsavel.PerformanceTracking
{
  public class PerformanceTracker : MonoBehaviour {
    static PerformanceTracker _performanceTracker = null;

    [SerializeField] private bool _enableTrackingOnAwake = false;

    private bool _isTrackingEnabled = false;
    private FPSTracker _fpsTracker;
    private LoadTimeTracker _loadTimeTracker;
    private ConnectionErrorTracker _connectionErrorTracker;

    public static PerformanceTracker PerfTracker
    {
      get { return _performanceTracker; }
      set
      {
        _performanceTracker = value;
        DontDestroyOnLoad(_performanceTracker);
      }
    }

    private void Awake()
    {
      GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;

      _fpsTracker = gameObject.GetOrAddComponent<FPSTracker>();
      _loadTimeTracker = gameObject.GetOrAddComponent<LoadTimeTracker>();
      _connectionErrorTracker = gameObject.GetOrAddComponent<ConnectionErrorTracker>();

      EnablePerformanceTracking(_enableTrackingOnAwake);

      PerfTracker = this;
    }

    void OnDestroy()
    {
      GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
      ChangeEventController.OnWillSendChangeEvents -= TrackData;
    }

    private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
    {
      // Reacts only to updates of the AppConstants key, and only once SharedConstants is
      // available.
      if (!updatedKeys.ContainsKey("AppConstants") || !SharedConstants.IsAvailable()) {
        return;
      }

      EnablePerformanceTracking(Singleton<SharedConstants>.Instance.IsPerformanceTrackingEnabled);
    }

    public void EnablePerformanceTracking(bool enabled)
    {
      // Only a change of state toggles the GameObject and the event subscription, while the FPS
      // and load-time trackers receive the setting on every call. Deactivating the GameObject also
      // stops Unity's per-frame callbacks for its components.
      if (_isTrackingEnabled != enabled)
      {
        gameObject.SetActive(enabled);
        _isTrackingEnabled = enabled;

        if (enabled)
        {
          StartTracking();
        }
        else
        {
          StopTracking();
        }
      }

      _fpsTracker.SetEnableFPSTracking(enabled);
      _loadTimeTracker.SetEnableLoadTimeTracking(enabled);
    }

    // Tracks duration between two event trackers with the same key trigger.
    public bool StartTrackingKey(string key)
    {
      return _loadTimeTracker.StartTimer(key);
    }

    // Tracks duration between two event trackers with the same key trigger.
    public bool EndTrackingKey(string key)
    {
      return _loadTimeTracker.EndTimer(key);
    }

    public void StartTracking()
    {
      // Removing the handler first keeps repeated StartTracking calls from subscribing TrackData
      // more than once.
      StopTracking();
      ChangeEventController.OnWillSendChangeEvents += TrackData;
    }

    public void StopTracking()
    {
      ChangeEventController.OnWillSendChangeEvents -= TrackData;
    }

    private bool CanTrackData()
    {
      return _fpsTracker.HasData() || _loadTimeTracker.HasData();
    }

    private void TrackData()
    {
      // Nothing is sent when neither tracker has data; otherwise both trackers are flushed and
      // combined into one event.
      if (!CanTrackData())
      {
        return;
      }

      var fpsData = _fpsTracker.FlushData();
      var loadTimeData = _loadTimeTracker.FlushData();

      var perfTrackingEvent = new PerformanceTrackingChangeEventMessage(fpsData, loadTimeData);
      Singleton<ChangeEventController>.Instance.AddChangeEvent(perfTrackingEvent);
    }
  }
}
