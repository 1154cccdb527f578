/*
 * Sends the friend list from FacebookHelper.GetFriendsPlayingGame to the server and reports the
 * outcome through static events. The fetch starts when the server confirms a Facebook login, or
 * when the Soomla profile finishes initializing while Facebook is already connected. The list is
 * turned into a JSON object keyed by Facebook id, URL-escaped, and sent through StormAPI with this
 * component as observer. Its success and error callbacks raise the matching events.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using Soomla.Profile;
using Belsavel.Core.Protobuf;
using Belsavel.Core.API;
using Belsavel.Social;

namespace Belsavel.Core
{
public class FBFriendUpdater : MonoBehaviour, IAPIRequestObserver {
    public delegate void FBFriendsUpdatedEventCallback();
    public delegate void FBFriendsUpdatedFailedCallback(ErrorMessage message);
    public delegate void FBGetFriendsFailedCallback(string message);

    public static event FBGetFriendsFailedCallback OnFBGetFriendsFailed = (a) => {};
    public static event FBFriendsUpdatedEventCallback OnServerFBFriendsUpdatedSuccess = () => {};
    public static event FBFriendsUpdatedFailedCallback OnServerFBFriendsUpdatedFailed = (a) => {};

    private FBUserProfile _fbProfile;

    private void Awake()
    {
        // Both are static events, so the handlers are removed in OnDestroy to stop them reaching a
        // destroyed component.
        FBLoginLinker.OnServerFBLoginSuccess += HandleOnServerFBLoginSuccess;
        ProfileEvents.OnSoomlaProfileInitialized += CheckIfConnected;
    }

    private void OnDestroy()
    {
        FBLoginLinker.OnServerFBLoginSuccess -= HandleOnServerFBLoginSuccess;
        ProfileEvents.OnSoomlaProfileInitialized -= CheckIfConnected;
    }

    private void CheckIfConnected()
    {
        if (FacebookHelper.Instance.IsConnected)
        {
            FacebookHelper.Instance.GetFriendsPlayingGame(DidGetFriendsPlayingGameSuccess, DidGetFriendsPlayingGameFailure);
        }
    }

	public void HandleOnServerFBLoginSuccess(string[] appRequests)
    {
        FacebookHelper.Instance.GetFriendsPlayingGame(DidGetFriendsPlayingGameSuccess, DidGetFriendsPlayingGameFailure);
    }

    private void DidGetFriendsPlayingGameSuccess(List<FBUserProfile> fbFriends)
    {
        string serializedFriends = SerializeFbFriendsIntoJSON(fbFriends);
        SendFBFriendListToServer(serializedFriends);
    }

    private void DidGetFriendsPlayingGameFailure(string message)
    {
        OnFBGetFriendsFailed(message);
    }

    /// <summary>
    /// Builds the JSON by hand. Friends with ids 1 and 2 named Ann and Bo give {"1":{"displayName":
    /// "Ann"},"2":{"displayName": "Bo"}}, and an empty list gives {}. The count check puts a comma
    /// after every entry except the last.
    /// </summary>
    private string SerializeFbFriendsIntoJSON(List<FBUserProfile> fbFriends)
    {
        string json = "{";
        int count = 0;
        foreach (var friend in fbFriends)
        {
            json += "\"" + friend.Fbuid + "\":{\"displayName\": \"" + EscapeJsonString(friend.Username) + "\"}";

            count++;

            if (count < fbFriends.Count)
            {
                json += ",";
            }
        }

        json += "}";

        return json;
    }

    private static string EscapeJsonString(string value)
    {
        if (value == null)
        {
            return string.Empty;
        }

        System.Text.StringBuilder builder = new System.Text.StringBuilder(value.Length);
        foreach (char c in value)
        {
            switch (c)
            {
                case '"': builder.Append("\\\""); break;
                case '\\': builder.Append("\\\\"); break;
                case '\b': builder.Append("\\b"); break;
                case '\f': builder.Append("\\f"); break;
                case '\n': builder.Append("\\n"); break;
                case '\r': builder.Append("\\r"); break;
                case '\t': builder.Append("\\t"); break;
                default:
                    if (c < 0x20)
                    {
                        builder.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        builder.Append(c);
                    }
                    break;
            }
        }

        return builder.ToString();
    }
    
    private void SendFBFriendListToServer(string json)
    {
        string escapedJson = WWW.EscapeURL(json);
        FacebookUpdateGameFriendsMessage requestMessage = new FacebookUpdateGameFriendsMessage(escapedJson);
        StormAPI.Instance.PerformRequest(requestMessage, this);
    }

    #region IAPIRequestObserver implementation

    public void OnAPIRequestSuccess(IAPIRequest request, ResponseMessage response)
    {
        OnServerFBFriendsUpdatedSuccess();
    }

    public void OnAPIRequestError(IAPIRequest request, ResponseMessage response)
    {
        OnServerFBFriendsUpdatedFailed(response.ErrorMessage);
    }

    #endregion
}

}
