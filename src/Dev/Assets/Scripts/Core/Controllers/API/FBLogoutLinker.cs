/*
 * Forwards a finished Facebook logout from the profile layer to the game server and reports the
 * answer through two static events. Awake subscribes and OnDestroy unsubscribes, so only a live
 * instance forwards logouts. The provider argument is ignored, and the request carries no data.
 */
using UnityEngine;
using Belsavel.Social;
using Soomla.Profile;

using Belsavel.Core.API;

namespace Belsavel.Game
{
  public class FBLogoutLinker : MonoBehaviour, IAPIRequestObserver
  {
    #region types
    public delegate void FBLogoutEventCallback();
    public delegate void FBLogoutFailedCallback(ErrorMessage message);

    /// <summary>
    /// Both events start with an empty delegate, so raising them needs no null check even with no
    /// listeners.
    /// </summary>
    public static event FBLogoutEventCallback OnServerFBLogoutSuccess = delegate {};
    public static event FBLogoutFailedCallback OnServerFBLogoutFailed = delegate {};
    #endregion

    #region unity functions
    void Awake()
    {
      ProfileEvents.OnLogoutFinished += HandleOnFBLogoutFinished;
    }

    void OnDestroy()
    {
      ProfileEvents.OnLogoutFinished -= HandleOnFBLogoutFinished;
    }
    #endregion

    public void HandleOnFBLogoutFinished(Provider provider)
    {
      PerformLogoutRequest();
    }

    #region network functions

    protected void PerformLogoutRequest()
    {
      FacebookLogoutMessage message = new FacebookLogoutMessage();
      Singleton<StormAPI>.Instance.PerformRequest( message, this );
    }

    #endregion

    #region IAPIRequestObserver implementation

    public void OnAPIRequestSuccess( IAPIRequest request, ResponseMessage response )
    {
      OnServerFBLogoutSuccess();
    }

    public void OnAPIRequestError( IAPIRequest request, ResponseMessage response )
    {
      OnServerFBLogoutFailed(response.ErrorMessage);
    }

    #endregion
  }
}
