/*
 * Sends the game server login message and re-sends it periodically while the app runs. Update
 * polls ShouldPerformTimedOutLogin each frame. Login refuses to overlap or repeat too soon. The
 * observer callbacks clear the in-progress flag; success records the login time and resets the
 * retry delay, and an error doubles that delay. The system data version and patch id arrive
 * through game context updates and go into each login. All times are whole seconds of real time
 * since startup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.AppConstants;
using Belsavel.Core.GameContext;

using Belsavel.Game;


using ProtoBuf;

namespace Belsavel.Core
{
  public class LoginController : Singleton<LoginController>, IAPIRequestObserver
  {
    #region constants

    /// <summary>
    /// _lastLoginTime starts at 0, so even the first login needs the rounded startup time to reach
    /// 1 second.
    /// </summary>
    private const int kMinTimeBetweenLogins = 1;            // minimum number of seconds between logins
    /// <summary>
    /// Used only when SharedConstants is unavailable or reports zero or less.
    /// </summary>
    private const int kDefaultTimedOutLoginDelay = 14400;   // 14400 = 4 hours; This controls how long it takes before a re-login
    
    private const int kDefaultTimedOutLoginRetryDelay = 60; // 60 = 1 min; This is the amount of seconds to wait before retrying the login asynchronously, the retry
    private const int kMaxTimedOutLoginRetryDelay = 3600;   // 3600 = 1 hour, This is the max amount of seconds to wait between logins if the login failed
    #endregion

    public Text statusText;
    public bool isLoggedIn;
    /// <summary>
    /// UseAsyncLogin returns false while a connection error message is recorded, whatever this
    /// field holds.
    /// </summary>
    [SerializeField] private bool _useAsyncLogin = false;

    private int _lastLoginTime;

    private int _lastTimedOutLoginAttemptTime;
    private int _timedOutLoginRetryDelay;

    // constants for login/asynch login that may not always be set (e.g. user is not logged in, some error deleted these values.
    private string _systemDataVersion;
    private string _systemDataPatchId;

    private bool _isCurrentlyLoggingIn;

    #region events
    public static event StormAPI.APIRequestCallback OnLoginSuccess = delegate {};
    public static event StormAPI.APIRequestCallback OnLoginError = delegate {};
    #endregion
    public bool LoginRequired { get; set; }
    public bool UseAsyncLogin
    {
      get
      {
        return _useAsyncLogin
          //Don't use async login if there's a disconnection happening
          && ConnectionErrorHandler.lastErrorMessage == null;
      }
      set
      {
        _useAsyncLogin = value;
      }
    }

    public int TimedOutLoginDelay
    {
      get
      {
        int timedOutLoginDelay = kDefaultTimedOutLoginDelay;
        if (SharedConstants.IsAvailable() && SharedConstants.Instance.TimedOutLoginDelay > 0)
        {
          timedOutLoginDelay = SharedConstants.Instance.TimedOutLoginDelay;
        }

        return timedOutLoginDelay;
      }
    }

    

    void Awake()
    {
      GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;

      _lastLoginTime = 0;
      _isCurrentlyLoggingIn = false;
      _lastTimedOutLoginAttemptTime = 0;
      _timedOutLoginRetryDelay = kDefaultTimedOutLoginRetryDelay;
    }

    protected override void OnDestroy()
    {
      GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;

      base.OnDestroy();
    }

    protected void Update()
    {
      if(ShouldPerformTimedOutLogin())
      {
        PerformTimedOutLogin();
      }
    }

    void PerformTimedOutLogin()
    {
      // The attempt time is recorded before Login runs, so the retry delay applies even when
      // CanLogin makes Login return early.
      _lastTimedOutLoginAttemptTime = Mathf.RoundToInt(Time.realtimeSinceStartup);
      Login();
    }

    bool ShouldPerformTimedOutLogin()
    {
      int currentTime = Mathf.RoundToInt(Time.realtimeSinceStartup);

      // Example: last success at 100 s, delay 14400, retry delay 60. A timed-out login fires only
      // after 14500 s, and at least 60 s after the previous attempt.
      return !_isCurrentlyLoggingIn &&
                currentTime - _lastLoginTime > TimedOutLoginDelay &&
                currentTime > _lastTimedOutLoginAttemptTime + _timedOutLoginRetryDelay;
    }


    void HandleOnGameContextUpdated(System.Collections.Generic.Dictionary<string, System.Object> updatedKeys)
    {
      // Values are read with as, so a non-string value becomes null, which Login treats as unset.
      if(updatedKeys.ContainsKey("SystemDataVersion"))
      {
        _systemDataVersion = updatedKeys["SystemDataVersion"] as string;
      }

      if(updatedKeys.ContainsKey("SystemDataPatchId"))
      {
        _systemDataPatchId = updatedKeys["SystemDataPatchId"] as string;
      }
    }

    public void Login()
    {
      // Performing these checks on login allows by-passing these checks when performing the initial login
      if(!CanLogin())
      {
        // not enough time has passed
        return;
      }

      // Set before the request so Update and other callers cannot start a second login until a
      // callback clears it.
      _isCurrentlyLoggingIn = true;

      LoginMessage message = new LoginMessage();

      // An unknown version is sent as "0" and an unknown patch id as empty.
      message.systemDataVersion = !string.IsNullOrEmpty(_systemDataVersion) ? _systemDataVersion : "0";
      message.systemDataPatchId = !string.IsNullOrEmpty(_systemDataPatchId) ? _systemDataPatchId : string.Empty;

      Singleton<StormAPI>.Instance.PerformRequest( message, this );

      if(Debug.isDebugBuild && statusText != null)
      {
        statusText.text = "Loading...";
        statusText.color = Color.black;
      }
    }

    private bool CanLogin()
    {
      bool result = false;

      int loginDelta = Mathf.RoundToInt(Time.realtimeSinceStartup) - _lastLoginTime;

      if(!_isCurrentlyLoggingIn && loginDelta >= kMinTimeBetweenLogins)
      {
        result = true;
      }

      return result;
    }

    #region IAPIRequestObserver implementation

    public void OnAPIRequestSuccess( IAPIRequest request, ResponseMessage response )
    {
      if(Debug.isDebugBuild && statusText != null)
      {
        statusText.text = "Success!";
        statusText.color = Color.green;
      }

      isLoggedIn = true;
      // A successful login restarts the TimedOutLoginDelay window.
      _lastLoginTime = Mathf.RoundToInt(Time.realtimeSinceStartup);

      _isCurrentlyLoggingIn = false;
      _timedOutLoginRetryDelay = kDefaultTimedOutLoginRetryDelay;

      OnLoginSuccess(request, response);
    }

    public void OnAPIRequestError( IAPIRequest request, ResponseMessage response )
    {
      if(Debug.isDebugBuild && statusText != null)
      {
        statusText.text = "Error: " + response.ErrorMessage.message;
        statusText.color = Color.red;
      }

      _isCurrentlyLoggingIn = false;

      // Increase retry delay
      if(_timedOutLoginRetryDelay < kMaxTimedOutLoginRetryDelay)
      {
        _timedOutLoginRetryDelay *= 2;
      }

      OnLoginError(request, response);
    }
    #endregion
  }
}
