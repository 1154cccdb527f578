/*
 * Turns a finished Facebook login into a login request to the game server. It wraps the profile
 * and fetches the player's pending app requests. It packs the usable requests into one escaped
 * object string and sends them with the profile and access token. The chain runs
 * HandleOnFBLoginFinished, then GetAllAppRequestSuccess or GetAllAppRequestFailure, then
 * PerformLoginRequest, then one observer callback that raises a static event. _fbProfile and
 * _appRequests are set earlier in the chain and read by PerformLoginRequest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Belsavel.Social;
using Soomla.Profile;

using Belsavel.Core.API;

namespace Belsavel.Core
{
  public class FBLoginLinker : MonoBehaviour, IAPIRequestObserver
  {
    #region types
    public delegate void FBLoginEventCallback(string[] appRequestIds);
    public delegate void FBLoginFailedCallback(ErrorMessage message);

    public static event FBLoginEventCallback OnServerFBLoginSuccess = delegate(string[] appRequestIds) {};
    public static event FBLoginFailedCallback OnServerFBLoginFailed = delegate(ErrorMessage message) {};
    #endregion

    protected FBUserProfile _fbProfile;
    protected string _appRequests;
    protected string[] _appRequestIds;

    protected bool _alreadyReceivedLoginBonus;

    #region unity functions
    void Awake()
    {
      ProfileEvents.OnLoginFinished += HandleOnFBLoginFinished;
    }

    void OnDestroy()
    {
      ProfileEvents.OnLoginFinished -= HandleOnFBLoginFinished;
    }
    #endregion

    public void HandleOnFBLoginFinished(UserProfile profile, string message)
    {
      _fbProfile = new FBUserProfile(profile);

      Singleton<FacebookHelper>.Instance.GetAllAppRequests(GetAllAppRequestSuccess, GetAllAppRequestFailure);
    }

    public void GetAllAppRequestSuccess(List<JSONObject> appRequests)
    {
      // only process app requests that have a from and id field
      _appRequestIds = new string[appRequests.Count];
      // The id array is sized to all fetched requests, so skipped entries leave null slots at its
      // end.
      string validAppRequestsString = "{";
      int validAppRequestCount = 0;

      foreach(JSONObject appRequest in appRequests)
      {
        if(!appRequest.HasField("from") || !appRequest.HasField("id"))
          continue;

        // A non-string sender is replaced in place by its nested id, so the packed request carries
        // a flat sender. Requests whose sender has no id are dropped.
        if(appRequest["from"].type != JSONObject.Type.STRING)
        {
          if(appRequest["from"].HasField("id"))
            appRequest["from"] = appRequest["from"]["id"];
          else
            continue;
        }

        if(validAppRequestCount > 0)
          validAppRequestsString += ",";
        // Each kept request is stored under its own id, giving an object such as
        // {idA:{...},idB:{...}}.
        validAppRequestsString += appRequest["id"] + ":" + appRequest.ToString();
        _appRequestIds[validAppRequestCount] = appRequest["id"].ToString();
        validAppRequestCount++;
      }
      
      validAppRequestsString += "}";

      _appRequests = WWW.EscapeURL(validAppRequestsString);

      PerformLoginRequest();
    }

    /// <summary>
    /// On failure _appRequests keeps its earlier value, which is null if no fetch ever succeeded,
    /// and login still proceeds.
    /// </summary>
    public void GetAllAppRequestFailure(string errorMessage)
    {
      // Could not get all the app requests so just perform a login
      PerformLoginRequest();
    }

    #region network functions

    protected void PerformLoginRequest()
    {
      // The bonus flag is read just before the request is built.
      _alreadyReceivedLoginBonus = Singleton<UserInfo>.Instance.ReceivedFbInitialLoginBonus;
      string currentFBProfile = WWW.EscapeURL(_fbProfile.ToJson);

      FacebookLoginMessage message = new FacebookLoginMessage(_fbProfile.Fbuid, currentFBProfile, _appRequests,
        Singleton<FacebookHelper>.Instance.MyAccessToken);
      Singleton<StormAPI>.Instance.PerformRequest( message, this );
    }

    #endregion

    #region IAPIRequestObserver implementation

    public void OnAPIRequestSuccess( IAPIRequest request, ResponseMessage response )
    {
      // Listeners get the id array as it stands, including any trailing null slots, or null if app
      // requests were never fetched.
      OnServerFBLoginSuccess(_appRequestIds);
    }

    public void OnAPIRequestError( IAPIRequest request, ResponseMessage response )
    {
      OnServerFBLoginFailed(response.ErrorMessage);
    }

    #endregion
  }
}
