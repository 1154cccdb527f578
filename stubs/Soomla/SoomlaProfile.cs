// Stand-in for the Soomla Profile SDK: initializes at once, never logged in, every social request fails.
using System;
using System.Collections.Generic;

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

	public static class SoomlaProfile
	{
		public const string kNotLoggedIn = "Not logged in to the social network";

		public static void Initialize()
		{
			ProfileEvents.OnSoomlaProfileInitialized();
		}

		public static bool IsLoggedIn(Provider provider)
		{
			return false;
		}

		public static bool HasReadPermission(Provider provider, string permission)
		{
			return false;
		}

		public static UserProfile S8GetStoredUserProfile(Provider provider)
		{
			return null;
		}

		public static void Login(Provider provider, string payload)
		{
			ProfileEvents.OnLoginFailed(provider, kNotLoggedIn, payload);
		}

		public static void Logout(Provider provider)
		{
			ProfileEvents.OnLogoutFailed(provider, kNotLoggedIn);
		}

		public static void GetContacts(Provider provider, bool fromStart, string payload)
		{
			ProfileEvents.OnGetContactsFailed(provider, kNotLoggedIn, fromStart, payload);
		}

		public static void GetInvitableContacts(Provider provider, bool fromStart, string payload)
		{
			ProfileEvents.OnGetInvitableContactsFailed(provider, kNotLoggedIn, fromStart, payload);
		}

		public static void AddAppRequest(Provider provider, int internalRequestId, string message, string[] to, string extraData, string dialogTitle)
		{
			ProfileEvents.OnAddAppRequestFailed(provider, internalRequestId, kNotLoggedIn);
		}

		public static void AddAppInvite(Provider provider, Uri appLinkUrl, Uri previewImageUrl)
		{
			ProfileEvents.OnAppInviteFailed(provider, kNotLoggedIn);
		}

		public static void GetAppLink(Provider provider)
		{
			ProfileEvents.OnGetAppLinkFailed(provider, kNotLoggedIn);
		}

		public static void FetchDeferredAppLinkData(Provider provider)
		{
			ProfileEvents.OnFetchDeferredAppLinkDataFailed(provider, kNotLoggedIn);
		}

		public static void RequestNewReadPermission(Provider provider, string permission)
		{
			ProfileEvents.OnRequestNewReadPermissonFailed(provider, permission, kNotLoggedIn);
		}

		public static void RemoveAppRequests(Provider provider, int internalRequestId, string[] requestIds)
		{
			Dictionary<string, string> failed = new Dictionary<string, string>();
			if (requestIds != null)
			{
				foreach (string requestId in requestIds)
				{
					failed[requestId] = kNotLoggedIn;
				}
			}
			ProfileEvents.OnRemoveAppRequestsFinished(provider, internalRequestId, new List<string>(), failed);
		}

		public static void RemoveAppRequestsFromUserId(Provider provider, string requester)
		{
			ProfileEvents.OnRemoveAppRequestsFromUserIdFailed(provider, requester, kNotLoggedIn);
		}

		public static void GetAppRequest(Provider provider, string requestId)
		{
			ProfileEvents.OnGetAppRequestFailed(provider, requestId, kNotLoggedIn);
		}

		public static void GetAllAppRequest(Provider provider)
		{
			ProfileEvents.OnGetAllAppRequestsFailed(provider, kNotLoggedIn);
		}

		public static void LogAppEvent(Provider provider, string eventName, float? valueToSum, Dictionary<string, object> parameters)
		{
		}
	}
}
