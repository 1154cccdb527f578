// Stand-in for the Soomla Profile SDK: signs in the local profile of its data file (facebook.json), returns the friends listed there, keeps what the game sends.
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

namespace Soomla.Profile
{
	public enum Provider
	{
		FACEBOOK,
		GOOGLE,
		TWITTER
	}

	public class UserProfile
	{
		public Provider Provider;
		public string ProfileId;
		public string Email;
		public string Username;
		public string FirstName;
		public string LastName;
		public string AvatarLink;
		public string Gender;

		public UserProfile(Provider provider, string profileId, string username, string firstName, string lastName)
		{
			Provider = provider;
			ProfileId = profileId;
			Username = username;
			FirstName = firstName;
			LastName = lastName;
		}

		public SimpleJSON.JSONObject toJSONObject()
		{
			SimpleJSON.JSONObject json = new SimpleJSON.JSONObject();
			json["provider"] = Provider.ToString().ToLowerInvariant();
			json["profileId"] = ProfileId;
			json["email"] = Email;
			json["username"] = Username;
			json["firstName"] = FirstName;
			json["lastName"] = LastName;
			json["avatarLink"] = AvatarLink;
			json["gender"] = Gender;
			return json;
		}
	}

	public class SocialPageData<T>
	{
		public List<T> PageData = new List<T>();
		public int PageNumber;
		public bool HasMore;
	}

	public static class ProfileEvents
	{
		public static Action OnSoomlaProfileInitialized = delegate { };
		public static Action<Provider, string> OnLoginCancelled = delegate { };
		public static Action<Provider, string, string> OnLoginFailed = delegate { };
		public static Action<UserProfile, string> OnLoginFinished = delegate { };
		public static Action<Provider, string> OnLogoutFailed = delegate { };
		public static Action<Provider> OnLogoutFinished = delegate { };
		public static Action<Provider, string, bool, string> OnGetContactsFailed = delegate { };
		public static Action<Provider, SocialPageData<UserProfile>, string> OnGetContactsFinished = delegate { };
		public static Action<Provider, string, bool, string> OnGetInvitableContactsFailed = delegate { };
		public static Action<Provider, SocialPageData<UserProfile>, string> OnGetInvitableContactsFinished = delegate { };
		public static Action<Provider, int, string> OnAddAppRequestFailed = delegate { };
		public static Action<Provider, int, string, List<string>> OnAddAppRequestFinished = delegate { };
		public static Action<Provider, string> OnAppInviteFailed = delegate { };
		public static Action<Provider> OnAppInviteFinished = delegate { };
		public static Action<Provider, string> OnGetAppLinkFailed = delegate { };
		public static Action<Provider, IDictionary<string, object>> OnGetAppLinkFinished = delegate { };
		public static Action<Provider, string> OnFetchDeferredAppLinkDataFailed = delegate { };
		public static Action<Provider, IDictionary<string, object>> OnFetchDeferredAppLinkDataFinished = delegate { };
		public static Action<Provider, string, string> OnRequestNewReadPermissonFailed = delegate { };
		public static Action<Provider, string> OnRequestNewReadPermissonFinished = delegate { };
		public static Action<Provider, int, List<string>, Dictionary<string, string>> OnRemoveAppRequestsFinished = delegate { };
		public static Action<Provider, string, string> OnRemoveAppRequestsFromUserIdFailed = delegate { };
		public static Action<Provider, string, List<string>, Dictionary<string, string>> OnRemoveAppRequestsFromUserIdFinished = delegate { };
		public static Action<Provider, string, string> OnGetAppRequestFailed = delegate { };
		public static Action<Provider, string, JSONObject> OnGetAppRequestFinished = delegate { };
		public static Action<Provider, string> OnGetAllAppRequestsFailed = delegate { };
		public static Action<Provider, List<JSONObject>> OnGetAllAppRequestsFinished = delegate { };
	}

	// What the game sent through the stand-in: app requests (with the friends they reached, as the data file says) and invites.
	public class SentAppRequest
	{
		public string RequestId;
		public string Message;
		public string ExtraData;
		public List<string> To = new List<string>();
		public List<string> Reached = new List<string>();
	}

	public class ProfileInitializer : MonoBehaviour
	{
		void Start()
		{
			Debug.Log("[facebook] profile initialized");
			ProfileEvents.OnSoomlaProfileInitialized();
			Destroy(gameObject);
		}
	}

	public static class SoomlaProfile
	{
		public const string kNotLoggedIn = "Not logged in to the social network";
		private const string kLoggedInKey = "SoomlaProfile.LoggedIn.";

		// The local profile and its friends: { "me": {profile}, "friends": [{profile, "playsGame", "receives"}], "appRequests": [..], "appLink": {..} }.
		public static string DataFile = Path.Combine(AppContext.BaseDirectory, "facebook.json");
		public static readonly List<SentAppRequest> SentRequests = new List<SentAppRequest>();
		public static readonly List<string> SentInvites = new List<string>();

		private static int _nextRequestId = 1;

		// As the SDK's native side, initialization is reported later: at the next frame.
		public static void Initialize()
		{
			new GameObject("SoomlaProfileInitializer").AddComponent<ProfileInitializer>();
		}

		/// <summary>
		/// Login state is a PlayerPrefs flag per provider, so it lasts between runs; for FACEBOOK
		/// the Facebook access token is made up from the data file's "me" profileId, or cleared, to
		/// match that flag.
		/// </summary>
		public static bool IsLoggedIn(Provider provider)
		{
			bool loggedIn = PlayerPrefs.GetInt(kLoggedInKey + provider, 0) == 1;
			if (loggedIn && provider == Provider.FACEBOOK && Facebook.Unity.AccessToken.CurrentAccessToken == null)
			{
				Facebook.Unity.AccessToken.CurrentAccessToken = new Facebook.Unity.AccessToken("local-token-" + Data()["me"]["profileId"].Value, Data()["me"]["profileId"].Value);
			}
			else if (!loggedIn && provider == Provider.FACEBOOK)
			{
				Facebook.Unity.AccessToken.CurrentAccessToken = null;
			}
			return loggedIn;
		}

		/// <summary>
		/// The permission is ignored here: any permission counts as granted while logged in.
		/// </summary>
		public static bool HasReadPermission(Provider provider, string permission)
		{
			return IsLoggedIn(provider);
		}

		public static UserProfile S8GetStoredUserProfile(Provider provider)
		{
			return IsLoggedIn(provider) ? Profile(provider, Data()["me"]) : null;
		}

		/// <summary>
		/// Login succeeds at once here, with no sign-in dialog and no network call: it sets the
		/// flag and raises OnLoginFinished with the data file's "me" profile.
		/// </summary>
		public static void Login(Provider provider, string payload)
		{
			PlayerPrefs.SetInt(kLoggedInKey + provider, 1);
			PlayerPrefs.Save();
			UserProfile profile = S8GetStoredUserProfile(provider);
			Debug.Log("[facebook] signed in as " + profile.FirstName + " " + profile.LastName + " (" + profile.ProfileId + ")");
			ProfileEvents.OnLoginFinished(profile, payload);
		}

		public static void Logout(Provider provider)
		{
			if (!IsLoggedIn(provider))
			{
				ProfileEvents.OnLogoutFailed(provider, kNotLoggedIn);
				return;
			}
			PlayerPrefs.DeleteKey(kLoggedInKey + provider);
			PlayerPrefs.Save();
			IsLoggedIn(provider);
			Debug.Log("[facebook] signed out");
			ProfileEvents.OnLogoutFinished(provider);
		}

		/// <summary>
		/// fromStart is ignored and one page holds every data-file friend whose "playsGame" is
		/// true, with HasMore left false; GetInvitableContacts takes the friends where it is false.
		/// </summary>
		public static void GetContacts(Provider provider, bool fromStart, string payload)
		{
			if (!IsLoggedIn(provider))
			{
				ProfileEvents.OnGetContactsFailed(provider, kNotLoggedIn, fromStart, payload);
				return;
			}
			ProfileEvents.OnGetContactsFinished(provider, Friends(provider, true), payload);
		}

		public static void GetInvitableContacts(Provider provider, bool fromStart, string payload)
		{
			if (!IsLoggedIn(provider))
			{
				ProfileEvents.OnGetInvitableContactsFailed(provider, kNotLoggedIn, fromStart, payload);
				return;
			}
			ProfileEvents.OnGetInvitableContactsFinished(provider, Friends(provider, false), payload);
		}

		public static void AddAppRequest(Provider provider, int internalRequestId, string message, string[] to, string extraData, string dialogTitle)
		{
			if (!IsLoggedIn(provider))
			{
				ProfileEvents.OnAddAppRequestFailed(provider, internalRequestId, kNotLoggedIn);
				return;
			}

			// Request ids come from a local counter ("request-1", "request-2", ...), and only
			// listed friends marked "receives" in the data file are reported as reached.
			SentAppRequest request = new SentAppRequest { RequestId = "request-" + _nextRequestId++, Message = message, ExtraData = extraData };
			foreach (string friendId in to ?? new string[0])
			{
				request.To.Add(friendId);
				JSONNode friend = Friend(friendId);
				if (friend != null && friend["receives"].AsBool)
				{
					request.Reached.Add(friendId);
				}
			}
			SentRequests.Add(request);
			Debug.Log("[facebook] app request " + request.RequestId + " (" + extraData + ") to " + string.Join(",", request.To) + ", reached " + string.Join(",", request.Reached));
			ProfileEvents.OnAddAppRequestFinished(provider, internalRequestId, request.RequestId, request.Reached);
		}

		public static void AddAppInvite(Provider provider, Uri appLinkUrl, Uri previewImageUrl)
		{
			if (!IsLoggedIn(provider))
			{
				ProfileEvents.OnAppInviteFailed(provider, kNotLoggedIn);
				return;
			}
			SentInvites.Add(appLinkUrl.ToString());
			Debug.Log("[facebook] app invite " + appLinkUrl);
			ProfileEvents.OnAppInviteFinished(provider);
		}

		/// <summary>
		/// Here GetAppLink and GetAppRequest always report failure.
		/// </summary>
		public static void GetAppLink(Provider provider)
		{
			ProfileEvents.OnGetAppLinkFailed(provider, "No app link");
		}

		public static void FetchDeferredAppLinkData(Provider provider)
		{
			JSONNode appLink = Data()["appLink"];
			if (appLink == null || appLink.Tag != JSONNodeType.Object)
			{
				ProfileEvents.OnFetchDeferredAppLinkDataFailed(provider, "No deferred app link");
				return;
			}
			Dictionary<string, object> data = new Dictionary<string, object>();
			foreach (string key in appLink.Keys)
			{
				data[key] = appLink[key].Value;
			}
			ProfileEvents.OnFetchDeferredAppLinkDataFinished(provider, data);
		}

		public static void RequestNewReadPermission(Provider provider, string permission)
		{
			if (!IsLoggedIn(provider))
			{
				ProfileEvents.OnRequestNewReadPermissonFailed(provider, permission, kNotLoggedIn);
				return;
			}
			ProfileEvents.OnRequestNewReadPermissonFinished(provider, permission);
		}

		public static void RemoveAppRequests(Provider provider, int internalRequestId, string[] requestIds)
		{
			List<string> removed = new List<string>();
			Dictionary<string, string> failed = new Dictionary<string, string>();
			foreach (string requestId in requestIds ?? new string[0])
			{
				if (IsLoggedIn(provider))
				{
					removed.Add(requestId);
				}
				else
				{
					failed[requestId] = kNotLoggedIn;
				}
			}
			ProfileEvents.OnRemoveAppRequestsFinished(provider, internalRequestId, removed, failed);
		}

		public static void RemoveAppRequestsFromUserId(Provider provider, string requester)
		{
			if (!IsLoggedIn(provider))
			{
				ProfileEvents.OnRemoveAppRequestsFromUserIdFailed(provider, requester, kNotLoggedIn);
				return;
			}
			ProfileEvents.OnRemoveAppRequestsFromUserIdFinished(provider, requester, new List<string>(), new Dictionary<string, string>());
		}

		public static void GetAppRequest(Provider provider, string requestId)
		{
			ProfileEvents.OnGetAppRequestFailed(provider, requestId, "No such request");
		}

		public static void GetAllAppRequest(Provider provider)
		{
			if (!IsLoggedIn(provider))
			{
				ProfileEvents.OnGetAllAppRequestsFailed(provider, kNotLoggedIn);
				return;
			}
			List<global::JSONObject> requests = new List<global::JSONObject>();
			JSONNode appRequests = Data()["appRequests"];
			if (appRequests != null)
			{
				foreach (JSONNode request in appRequests.Children)
				{
					requests.Add(new global::JSONObject(request.ToString()));
				}
			}
			ProfileEvents.OnGetAllAppRequestsFinished(provider, requests);
		}

		/// <summary>
		/// Events are dropped here; nothing is logged or sent.
		/// </summary>
		public static void LogAppEvent(Provider provider, string eventName, float? valueToSum, Dictionary<string, object> parameters)
		{
		}

		private static JSONNode Data()
		{
			return JSONNode.Parse(File.Exists(DataFile) ? File.ReadAllText(DataFile) : "{\"me\":{\"profileId\":\"100001\"}}");
		}

		private static JSONNode Friend(string profileId)
		{
			foreach (JSONNode friend in Data()["friends"].Children)
			{
				if (friend["profileId"].Value == profileId)
				{
					return friend;
				}
			}
			return null;
		}

		private static SocialPageData<UserProfile> Friends(Provider provider, bool playsGame)
		{
			SocialPageData<UserProfile> page = new SocialPageData<UserProfile>();
			foreach (JSONNode friend in Data()["friends"].Children)
			{
				if (friend["playsGame"].AsBool == playsGame)
				{
					page.PageData.Add(Profile(provider, friend));
				}
			}
			return page;
		}

		private static UserProfile Profile(Provider provider, JSONNode node)
		{
			return new UserProfile(provider, node["profileId"].Value, node["username"].Value, node["firstName"].Value, node["lastName"].Value);
		}
	}
}
