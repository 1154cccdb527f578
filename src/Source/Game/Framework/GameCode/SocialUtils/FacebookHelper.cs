/*
 * Wraps Soomla Profile's Facebook calls in one-shot request objects that turn the library's
 * global, provider-tagged events into per-call success and failure callbacks. On Start the helper
 * subscribes its Handle methods to ProfileEvents; each handler keeps only Facebook results and
 * re-raises them on a private static delegate. A request subscribes its wrappers to that delegate
 * when submitted and unsubscribes once a result it accepts arrives. Calls that need a session or a
 * read permission are wrapped in a login or permission-check request, which submits the inner
 * request once that precondition holds. The helper also caches invitable friends and profile
 * sprites, and forwards app events once Soomla has initialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

using Soomla.Profile;

using Belsavel.Core;

using Belsavel.Core.GameContext;
using Belsavel.Core.AppConstants;

using UnityEngine;
using UnityEngine.UI;

namespace Belsavel.Social {
    /// <summary>
    /// Singleton component; inner request classes reach its invitable-friends cache through
    /// Singleton&lt;FacebookHelper&gt;.Instance, so the cache belongs to whichever instance that
    /// returns.
    /// </summary>
    public class FacebookHelper : Singleton<FacebookHelper> {

        //===========================
        //    INNER CLASSES
        //===========================

        // General Request Class
        public abstract class FacebookRequest {
            /// <summary>
            /// Records whether RegisterEvents has run, so repeated Submit calls subscribe the
            /// wrappers only once and ClearEvents only removes handlers that were actually added.
            /// </summary>
            bool _eventsRegistered;

            public FacebookRequest() {
                _eventsRegistered = false;
            }

            /// <summary>
            /// Subscribes before running so that a result raised during the library call still
            /// finds the wrappers. Because the wrappers reset the flag through ClearEvents,
            /// submitting the same object again after a result subscribes it afresh.
            /// </summary>
            public void Submit() {
                if (!_eventsRegistered) {
                    RegisterEvents();
                    _eventsRegistered = true;
                }
                RunRequest();
            }

            /// <summary>
            /// Each subclass issues exactly one library call here; the result comes back later
            /// through the helper's static delegates, not as a return value.
            /// </summary>
            protected abstract void RunRequest();

            /// <summary>
            /// Subclass wrappers call this as soon as they accept a result, so each request reacts
            /// to one result and then stops listening; the flag guard makes a second call do
            /// nothing.
            /// </summary>
            protected void ClearEvents() { 
                if (_eventsRegistered) {
                    UnregisterEvents();
                    _eventsRegistered = false;
                }
            }

            /// <summary>
            /// No-op by default; the login and permission chaining requests keep these empty and
            /// rely on the subscriptions of the requests they submit.
            /// </summary>
            protected virtual void RegisterEvents() { }
            protected virtual void UnregisterEvents() { }
        }

        // FacebookLoginRequest for login retries
        public class FacebookLoginRequest : FacebookRequest {
            LoginSuccess _successAction;
            LoginFailed _failedAction;
            
            public FacebookLoginRequest(LoginSuccess success, LoginFailed failed) {
                _successAction = success;
                _failedAction = failed;
            }

            /// <summary>
            /// Login events carry no per-call id, so this runs for any Facebook login result while
            /// subscribed, not only one caused by this request. Unsubscribing before the callback
            /// means a callback that starts another login does not re-enter this wrapper.
            /// </summary>
            private void SuccessWrapper(FBUserProfile userProfile) {
                ClearEvents();
                if (_successAction != null) {
                    _successAction(userProfile);
                }
            }

            /// <summary>
            /// Both login failures and user cancellations end up here, because HandleLoginCanceled
            /// raises the same failure delegate with a fixed message.
            /// </summary>
            private void FailedWrapper(string message) {
                ClearEvents();
                if (_failedAction != null) {
                    _failedAction(message);
                }
            }

            /// <summary>
            /// Attaches to the helper's static delegates rather than to ProfileEvents, so provider
            /// filtering and profile conversion in the Handle methods have already happened by the
            /// time these wrappers run.
            /// </summary>
            protected override void RegisterEvents() {
                OnLoginFailed += this.FailedWrapper;
                OnLoginFinished += this.SuccessWrapper;
            }

            protected override void UnregisterEvents() {
                OnLoginFailed -= this.FailedWrapper;
                OnLoginFinished -= this.SuccessWrapper;
            }

            /// <summary>
            /// The payload is empty; results are routed to this request by its subscription, not by
            /// anything carried in the payload.
            /// </summary>
            protected override void RunRequest() {
                SoomlaProfile.Login(Provider.FACEBOOK, string.Empty);
            }
        }

        /// <summary>
        /// Same subscribe, call and unsubscribe pattern as the login request, driven by the logout
        /// delegates.
        /// </summary>
        public class FacebookLogoutRequest : FacebookRequest {
            LogoutSuccess _successAction;
            LogoutFailed _failedAction;

            public FacebookLogoutRequest(LogoutSuccess success, LogoutFailed failed) {
                _successAction = success;
                _failedAction = failed;
            }

            void SuccessWrapper() {
                ClearEvents();
                if (_successAction != null) {
                    _successAction();
                }
            }

            void FailedWrapper(string message) { 
                ClearEvents();
                if (_failedAction != null) {
                    _failedAction(message);
                }
            }

            protected override void RegisterEvents() {
                OnLogoutFailed += this.FailedWrapper;
                OnLogoutFinished += this.SuccessWrapper;
            }

            protected override void UnregisterEvents() {
                OnLogoutFailed -= this.FailedWrapper;
                OnLogoutFinished -= this.SuccessWrapper;
            }

            protected override void RunRequest() {
                // Only the Facebook provider is logged out; the helper's logout handlers also drop
                // the invitable-friends cache when the result arrives.
                SoomlaProfile.Logout(Provider.FACEBOOK);
            }
        }

        // FacebookGetContactRequest (get friends playing the game)
        public class FacebookGetContactRequest : FacebookRequest {
            ContactsSuccess _successAction;
            ContactsFailed _failedAction;

            public FacebookGetContactRequest(ContactsSuccess success, ContactsFailed failed) {
                _successAction = success;
                _failedAction = failed;
            }

            /// <summary>
            /// Receives a list already converted to FBUserProfile by HandleGetContactsFinished, not
            /// the library's paged data.
            /// </summary>
            void SuccessWrapper(List<FBUserProfile> contactsData) {
                ClearEvents();
                if (_successAction != null) {
                    _successAction(contactsData);
                }
            }

            void FailedWrapper(string message) { 
                ClearEvents();
                if (_failedAction != null) {
                    _failedAction(message);
                }
            }

            protected override void RegisterEvents() {
                OnGetContactsFailed += this.FailedWrapper;
                OnGetContactsFinished += this.SuccessWrapper;
            }

            protected override void UnregisterEvents() {
                OnGetContactsFailed -= this.FailedWrapper;
                OnGetContactsFinished -= this.SuccessWrapper;
            }

            protected override void RunRequest() {
                // The boolean and empty payload go straight to the library; nothing in this class
                // reads the payload back.
                SoomlaProfile.GetContacts(Provider.FACEBOOK, true, string.Empty);
            }
        }

        // FacebookGetInvitableContactRequest
        public class FacebookGetInvitableContactRequest : FacebookRequest {
            ContactsSuccess _successAction;
            ContactsFailed _failedAction;

            public FacebookGetInvitableContactRequest(ContactsSuccess success, ContactsFailed failed) {
                _successAction = success;
                _failedAction = failed;
            }

            /// <summary>
            /// Unlike the plain contacts request, success also refreshes the singleton's cache,
            /// which is what lets GetInvitableFriends answer later calls without a new fetch.
            /// </summary>
            void SuccessWrapper(List<FBUserProfile> contactsData) {
                Singleton<FacebookHelper>.Instance._cachedInvitableFriends = contactsData;
                // The timestamp is taken when the result arrives, not when the request was sent,
                // so the refresh delay counts from delivery.
                Singleton<FacebookHelper>.Instance._cachedInvitableFriendsTimestamp = TimeUtils.Now;

                ClearEvents();
                if (_successAction != null) {
                    _successAction(contactsData);
                }
            }

            void FailedWrapper(string message) {
                ClearEvents();
                if (_failedAction != null) {
                    _failedAction(message);
                }
            }

            protected override void RegisterEvents() {
                OnGetInvitableContactsFailed += this.FailedWrapper;
                OnGetInvitableContactsFinished += this.SuccessWrapper;
            }

            protected override void UnregisterEvents() {
                OnGetInvitableContactsFailed -= this.FailedWrapper;
                OnGetInvitableContactsFinished -= this.SuccessWrapper;
            }

            protected override void RunRequest() {
                SoomlaProfile.GetInvitableContacts(Provider.FACEBOOK, true, string.Empty);
            }
        }

        // FacebookAddAppRequestRequest
        public class FacebookAddAppRequestRequest : FacebookRequest {
            private AddAppRequestSuccess _successAction;
            private AddAppRequestFailed _failedAction;

            /// <summary>
            /// Identifier the library echoes back with add-app-request results; because those
            /// events are shared by every in-flight request, each wrapper uses it to pick out its
            /// own result.
            /// </summary>
            private int _internalRequestId;

            private string _message;
            private string[] _requestees;
            private string _extraData;
            private string _dialogTitle;

            public FacebookAddAppRequestRequest(string message, string[] requestees, string extraData, string dialogTitle, AddAppRequestSuccess success, AddAppRequestFailed failed) {
                _message = message;
                _requestees = requestees;
                _extraData = extraData;
                _dialogTitle = dialogTitle;

                _successAction = success;
                _failedAction = failed;

                // The object's hash code serves as the id, so two requests built from the same
                // arguments still carry different ids in the usual case.
                _internalRequestId = GetHashCode();
            }

            private void SuccessWrapper(int internalRequestId, string requestId, List<string> recipients) {
                // A result carrying another request's id returns before ClearEvents, leaving this
                // request subscribed and still waiting for its own result.
                if (internalRequestId != _internalRequestId) { return; } 
                
                ClearEvents();
                if (_successAction != null) {
                    _successAction(requestId, recipients);
                }
            }

            private void FailedWrapper(int internalRequestId, string message) {
                // Same id filter as the success path; a failure meant for another request neither
                // unsubscribes this one nor reaches its callback.
                if (internalRequestId != _internalRequestId) { return; } 

                ClearEvents();
                if (_failedAction != null) {
                    _failedAction(message);
                }
            }

            protected override void RegisterEvents() {
                OnAddAppRequestFailed += this.FailedWrapper;
                OnAddAppRequestFinished += this.SuccessWrapper;
            }

            protected override void UnregisterEvents() {
                OnAddAppRequestFailed -= this.FailedWrapper;
                OnAddAppRequestFinished -= this.SuccessWrapper;
            }

            protected override void RunRequest() {
                // Sends the id along with the request so HandleAddAppRequestFinished and
                // HandleAddAppRequestFailed can pass it back to the wrappers.
                SoomlaProfile.AddAppRequest(Provider.FACEBOOK, _internalRequestId, _message, _requestees, _extraData, _dialogTitle);
            }
        }

        // FacebookAppInviteRequest
        public class FacebookAppInviteRequest : FacebookRequest {
            private AppInviteSuccess _successAction;
            private AppInviteFailed _failedAction;

            /// <summary>
            /// Both URIs are built and validated by AppInvite before this request exists, so
            /// RunRequest only forwards them.
            /// </summary>
            private Uri _appLinkUrl;
            private Uri _previewImageUrl;

            public FacebookAppInviteRequest(Uri appLinkUrl, Uri previewImageUrl, AppInviteSuccess success, AppInviteFailed failed) {
                _appLinkUrl = appLinkUrl;
                _previewImageUrl = previewImageUrl;

                _successAction = success;
                _failedAction = failed;
            }

            /// <summary>
            /// Invite results carry no id, so any invite result raised while subscribed is taken as
            /// this request's, as with login.
            /// </summary>
            private void SuccessWrapper() {
                ClearEvents();
                if (_successAction != null) {
                    _successAction();
                }
            }

            private void FailedWrapper(string message) {
                ClearEvents();
                if (_failedAction != null) {
                    _failedAction(message);
                }
            }

            protected override void RegisterEvents() {
                OnAppInviteFailed += this.FailedWrapper;
                OnAppInviteFinished += this.SuccessWrapper;
            }

            protected override void UnregisterEvents() {
                OnAppInviteFailed -= this.FailedWrapper;
                OnAppInviteFinished -= this.SuccessWrapper;
            }

            protected override void RunRequest() {
                SoomlaProfile.AddAppInvite(Provider.FACEBOOK, _appLinkUrl, _previewImageUrl);
            }
        }

        public class FacebookGetAppLinkRequest : FacebookRequest {
            private GetAppLinkSuccess _successAction;
            private GetAppLinkFailed _failedAction;

            public FacebookGetAppLinkRequest(GetAppLinkSuccess success, GetAppLinkFailed failed) {
                _successAction = success;
                _failedAction = failed;
            }

            /// <summary>
            /// The dictionary from the library is forwarded untouched; the helper does not
            /// interpret its keys.
            /// </summary>
            private void SuccessWrapper(IDictionary<string, object> returnValue) {
                ClearEvents();
                if (_successAction != null) {
                    _successAction(returnValue);
                }
            }

            private void FailedWrapper(string message) {
                ClearEvents();
                if (_failedAction != null) {
                    _failedAction(message);
                }
            }

            protected override void RegisterEvents() {
                OnGetAppLinkFailed += this.FailedWrapper;
                OnGetAppLinkFinished += this.SuccessWrapper;
            }

            protected override void UnregisterEvents() {
                OnGetAppLinkFailed -= this.FailedWrapper;
                OnGetAppLinkFinished -= this.SuccessWrapper;
            }

            protected override void RunRequest() {
                SoomlaProfile.GetAppLink(Provider.FACEBOOK);
            }
        }


        /// <summary>
        /// Same unmatched pattern as the app-link request; AppInvite's chaining does not apply,
        /// since FetchDeferredAppLinkData submits it directly without a login step.
        /// </summary>
        public class FacebookFetchDeferredAppLinkDataRequest : FacebookRequest {
            private FetchDeferredAppLinkDataSuccess _successAction;
            private FetchDeferredAppLinkDataFailed _failedAction;

            public FacebookFetchDeferredAppLinkDataRequest(FetchDeferredAppLinkDataSuccess success, FetchDeferredAppLinkDataFailed failed) {
                _successAction = success;
                _failedAction = failed;
            }

            private void SuccessWrapper(IDictionary<string, object> returnValue) {
                ClearEvents();
                if (_successAction != null) {
                    _successAction(returnValue);
                }
            }

            private void FailedWrapper(string message) {
                ClearEvents();
                if (_failedAction != null) {
                    _failedAction(message);
                }
            }

            protected override void RegisterEvents() {
                OnFetchDeferredAppLinkDataFailed += this.FailedWrapper;
                OnFetchDeferredAppLinkDataFinished += this.SuccessWrapper;
            }

            protected override void UnregisterEvents() {
                OnFetchDeferredAppLinkDataFailed -= this.FailedWrapper;
                OnFetchDeferredAppLinkDataFinished -= this.SuccessWrapper;
            }

            protected override void RunRequest() {
                SoomlaProfile.FetchDeferredAppLinkData(Provider.FACEBOOK);
            }
        }

        public class FacebookRequestNewReadPermissionRequest : FacebookRequest {
            private PermissionSuccess _successAction;
            private PermissionFailed _failedAction;
            /// <summary>
            /// Permission name this request waits for; results for any other permission are ignored
            /// by comparing against it.
            /// </summary>
            private string _permission;

            public FacebookRequestNewReadPermissionRequest(string permission, PermissionSuccess success, PermissionFailed failed) {
                _successAction = success;
                _failedAction = failed;
                _permission = permission;
            }

            private void SuccessWrapper(string permission) {
                // A result for a different permission returns before ClearEvents, so this request
                // stays subscribed until its own permission is granted or refused.
                if (!permission.Equals(_permission)) { return; }
                
                ClearEvents();
                if (_successAction != null) {
                    _successAction(permission);
                }
            }

            private void FailedWrapper(string permission, string message) {
                // The failure path applies the same name filter and passes both the permission and
                // the message on to the caller.
                if (!permission.Equals(_permission)) { return; }

                ClearEvents();
                if (_failedAction != null) {
                    _failedAction(permission, message);
                }
            }

            protected override void RegisterEvents() {
                OnPermissionFailed += this.FailedWrapper;
                OnPermissionFinished += this.SuccessWrapper;
            }

            protected override void UnregisterEvents() {
                OnPermissionFailed -= this.FailedWrapper;
                OnPermissionFinished -= this.SuccessWrapper;
            }

            protected override void RunRequest() {
                // Asks the library for one read permission; the outcome arrives through
                // HandleRequestNewReadPermissionFinished or HandleRequestNewReadPermissionFailed.
                SoomlaProfile.RequestNewReadPermission(Provider.FACEBOOK, _permission);
            }
        }

        public class FacebookRemoveAppRequestsRequest : FacebookRequest {
            /// <summary>
            /// There is only a finish callback: the shared finish event reports successes and
            /// failures together, so no separate failure event exists to match.
            /// </summary>
            private RemoveAppRequestsFinished _finishAction;
            private string[] _requestIds;

            int _internalRequestId;

            public FacebookRemoveAppRequestsRequest(string[] requestIds, RemoveAppRequestsFinished finish) {
                _finishAction = finish;
                _requestIds = requestIds;
                // Uses the same hash-code id scheme as the add-app-request request so overlapping
                // removals can be told apart.
                _internalRequestId = GetHashCode();

            }


            /// <summary>
            /// Results for other removals return early and keep this request subscribed; the
            /// matching result delivers both the success list and the failure dictionary at once.
            /// </summary>
            private void FinishWrapper(int internalRequestId, List<string> successList, Dictionary<string, string> failedDict) {
                if (internalRequestId != _internalRequestId) { return; }

                ClearEvents();
                if (_finishAction != null) {
                    _finishAction(successList, failedDict);
                }
            }

            protected override void RegisterEvents() {
                OnRemoveAppRequestsFinished += this.FinishWrapper;
            }

            protected override void UnregisterEvents() {
                OnRemoveAppRequestsFinished -= this.FinishWrapper;
            }

            protected override void RunRequest() {
                SoomlaProfile.RemoveAppRequests(Provider.FACEBOOK, _internalRequestId, _requestIds);
            }
        }

        public class FacebookRemoveAppRequestsFromFbuidRequest : FacebookRequest {
            private RemoveAppRequestsFromFbuidFinished _finishAction;
            private RemoveAppRequestsFromFbuidFailed _failedAction;
            /// <summary>
            /// The requester string is both the argument to the library and the key used to match
            /// results, since these events carry no numeric id.
            /// </summary>
            private string _requester;

            public FacebookRemoveAppRequestsFromFbuidRequest(string requester, RemoveAppRequestsFromFbuidFinished finish, RemoveAppRequestsFromFbuidFailed failed) {
                _requester = requester;

                _finishAction = finish;
                _failedAction = failed;
            }
            private void FinishWrapper(string requester, List<string> successList, Dictionary<string, string> failedDict) {
                // Results for a different requester leave this request listening; only an equal
                // string clears its subscriptions and reaches the callback.
                if (!requester.Equals(_requester)) { return; }

                ClearEvents();
                if (_finishAction != null) {
                    _finishAction(requester, successList, failedDict);
                }
            }

            private void FailedWrapper(string requester, string message) {
                // Same requester filter on failures, so removals for two requesters can run at the
                // same time without crossing results.
                if (!requester.Equals(_requester)) { return; }

                ClearEvents();
                if (_failedAction != null) {
                    _failedAction(requester, message);
                }
            }

            protected override void RegisterEvents() {
                OnRemoveAppRequestsFromUserIdFinished += this.FinishWrapper;
                OnRemoveAppRequestsFromUserIdFailed += this.FailedWrapper;
            }

            protected override void UnregisterEvents() {
                OnRemoveAppRequestsFromUserIdFinished -= this.FinishWrapper;
                OnRemoveAppRequestsFromUserIdFailed -= this.FailedWrapper;
            }

            protected override void RunRequest() {
                SoomlaProfile.RemoveAppRequestsFromUserId(Provider.FACEBOOK, _requester);
            }
        }

        public class FacebookGetAppRequestRequest : FacebookRequest {
            private GetAppRequestSuccess _successAction;
            private GetAppRequestFailed _failedAction;
            /// <summary>
            /// Request id sent to the library and compared against the id carried by each result,
            /// so fetches of different requests do not answer each other.
            /// </summary>
            private string _requestId;

            public FacebookGetAppRequestRequest(string requestId, GetAppRequestSuccess success, GetAppRequestFailed failed) {
                _requestId = requestId;
                _successAction = success;
                _failedAction = failed;
            }

            private void SuccessWrapper(string requestId, JSONObject requestJson) {
                // A result for another id returns without unsubscribing, keeping this request
                // waiting for its own answer.
                if (!requestId.Equals(_requestId)) { return; }

                ClearEvents();
                if (_successAction != null) {
                    _successAction(requestId, requestJson);
                }
            }

            private void FailedWrapper(string requestId, string message) {
                if (!requestId.Equals(_requestId)) { return; }


                ClearEvents();
                if (_failedAction != null) {
                    _failedAction(requestId, message);
                }
            }

            protected override void RegisterEvents() {
                OnGetAppRequestFailed += this.FailedWrapper;
                OnGetAppRequestFinished += this.SuccessWrapper;
            }

            protected override void UnregisterEvents() {
                OnGetAppRequestFailed -= this.FailedWrapper;
                OnGetAppRequestFinished -= this.SuccessWrapper;
            }

            protected override void RunRequest() {
                SoomlaProfile.GetAppRequest(Provider.FACEBOOK, _requestId);
            }
        }

        public class FacebookGetAllAppRequestsRequest : FacebookRequest {
            private GetAllAppRequestsSuccess _successAction;
            private GetAllAppRequestsFailed _failedAction;

            public FacebookGetAllAppRequestsRequest(GetAllAppRequestsSuccess success, GetAllAppRequestsFailed failed) {
                _successAction = success;
                _failedAction = failed;
            }

            /// <summary>
            /// No filter: the all-requests events carry no id, so any result raised while
            /// subscribed completes this request.
            /// </summary>
            private void SuccessWrapper(List<JSONObject> requests) {
                ClearEvents();
                if (_successAction != null) {
                    _successAction(requests);
                }
            }

            private void FailedWrapper(string message) {
                ClearEvents();
                if (_failedAction != null) {
                    _failedAction(message);
                }
            }

            protected override void RegisterEvents() {
                OnGetAllAppRequestsFailed += this.FailedWrapper;
                OnGetAllAppRequestsFinished += this.SuccessWrapper;
            }

            protected override void UnregisterEvents() {
                OnGetAllAppRequestsFailed -= this.FailedWrapper;
                OnGetAllAppRequestsFinished -= this.SuccessWrapper;
            }

            protected override void RunRequest() {
                // Fetches every pending request for the Facebook provider; AddAppRequest-style id
                // matching does not apply here.
                SoomlaProfile.GetAllAppRequest(Provider.FACEBOOK);
            }
        }

        // FacebookPostLoginActionRequest
        public class FacebookPostLoginActionRequest : FacebookRequest {
            /// <summary>
            /// Request to run once a session exists; it subscribes to its own events only when
            /// PostLogin submits it.
            /// </summary>
            private FacebookRequest _postLoginRequest;
            private FacebookLoginRequest _loginRequest;

            /// <summary>
            /// Builds its own login request whose success callback is PostLogin, so a successful
            /// login chains straight into the inner request; the caller's failure callback is
            /// handed over unchanged and may be null.
            /// </summary>
            public FacebookPostLoginActionRequest(FacebookRequest postLoginRequest, LoginFailed loginFailed) {
                _loginRequest = new FacebookLoginRequest(new LoginSuccess(PostLogin), loginFailed);
                _postLoginRequest = postLoginRequest;
            }

            /// <summary>
            /// The profile is not used; reaching this point only means a session is open, and the
            /// inner request is submitted at that moment.
            /// </summary>
            private void PostLogin(FBUserProfile userProfile) {
                if (_postLoginRequest != null) {
                    _postLoginRequest.Submit();
                }
            }

            /// <summary>
            /// Checks the session each time it runs: when logged out it goes through login first,
            /// and when logged in it runs the inner request at once, passing the stored profile
            /// instead of waiting for an event.
            /// </summary>
            protected override void RunRequest() {
                if (!SoomlaProfile.IsLoggedIn(Provider.FACEBOOK)) {
                    //login
                    _loginRequest.Submit();
                }
                else {
                    //immediately invoke the post login function
                    PostLogin(new FBUserProfile(SoomlaProfile.S8GetStoredUserProfile(Provider.FACEBOOK)));
                }
            }
        }

        // FacebookPostPermissonCheckActionRequest
        public class FacebookPostPermissonCheckActionRequest : FacebookRequest {
            private FacebookRequest _postCheckRequest;
            /// <summary>
            /// Permission request whose success callback is PostCheck, so a granted permission
            /// chains into the inner request.
            /// </summary>
            private FacebookRequestNewReadPermissionRequest _permissionRequest;

            private string _permission;

            public FacebookPostPermissonCheckActionRequest(string permission, FacebookRequest postCheckRequest, PermissionFailed failed) {
                // The caller's failure callback goes to the permission request unchanged; when it
                // is the default null, a refusal just ends the chain with no callback.
                _permissionRequest = new FacebookRequestNewReadPermissionRequest(permission, new PermissionSuccess(PostCheck), failed);
                _postCheckRequest = postCheckRequest;
                _permission = permission;
            }

            /// <summary>
            /// The permission argument is not used; being called at all means the permission is
            /// held or was just granted.
            /// </summary>
            private void PostCheck(string permission) {
                if (_postCheckRequest != null) {
                    _postCheckRequest.Submit();
                }
            }

            protected override void RunRequest() {
                // Requests the permission when logged out or when the permission is missing; only
                // a logged-in session that already holds it skips straight to the inner request.
                if (!SoomlaProfile.IsLoggedIn(Provider.FACEBOOK) || !SoomlaProfile.HasReadPermission(Provider.FACEBOOK, _permission)) {
                    //request the permission
                    _permissionRequest.Submit();
                }
                else {
                    //immediately invoke the post check function
                    PostCheck(_permission);
                }
            }
        }
        //===========================
        //    DELEGATES
        //===========================

        public delegate void LoginCancelled();

        public delegate void LoginSuccess(FBUserProfile userProfile);

        public delegate void LoginFailed(string message);

        public delegate void LogoutSuccess();

        public delegate void LogoutFailed(string message);

        public delegate void ContactsSuccess(List<FBUserProfile> contactsData);

        public delegate void ContactsFailed(string message);

        /// <summary>
        /// Internal variants add the id used to match results to one request; the public callbacks
        /// receive the same data without it.
        /// </summary>
        private delegate void AddAppRequestSuccessInternal(int internalRequestId, string requestId, List<string> recipients);
        public delegate void AddAppRequestSuccess(string requestId, List<string> recipients);

        private delegate void AddAppRequestFailedInternal(int internalRequestId, string message);
        public delegate void AddAppRequestFailed(string message);

        public delegate void AppInviteSuccess();

        public delegate void AppInviteFailed(string message);

        public delegate void GetAppLinkSuccess(IDictionary<string, object> returnValue);

        public delegate void GetAppLinkFailed(string meessage);

        public delegate void FetchDeferredAppLinkDataSuccess(IDictionary<string, object> returnValue);

        public delegate void FetchDeferredAppLinkDataFailed(string message);

        /// <summary>
        /// The permission name is passed through so the permission request can compare it with the
        /// one it asked for.
        /// </summary>
        public delegate void PermissionSuccess(string permission);
        public delegate void PermissionFailed(string permission, string message);

        public delegate void RemoveAppRequestsFinished(List<string> successList, Dictionary<string, string> failedDict);
        /// <summary>
        /// Internal form carrying the removal id; the public RemoveAppRequestsFinished drops it
        /// before reaching the caller.
        /// </summary>
        private delegate void RemoveAppRequestsFinishedInternal(int internalRequestId, List<string> successList, Dictionary<string, string> failedDict);

        public delegate void RemoveAppRequestsFromFbuidFinished(string requester, List<string> successList, Dictionary<string, string> failedDict);
        public delegate void RemoveAppRequestsFromFbuidFailed(string requester, string message);

        public delegate void GetAppRequestSuccess(string requestId, JSONObject requestJson);
        public delegate void GetAppRequestFailed(string requestId, string message);

        public delegate void GetAllAppRequestsSuccess(List<JSONObject> requests);
        public delegate void GetAllAppRequestsFailed(string message);

        //===========================
        //    MEMBER FIELDS
        //===========================

        protected List<FBUserProfile> _cachedInvitableFriends;
        /// <summary>
        /// Time of the last successful invitable-contacts fetch, in TimeUtils.Now units; it starts
        /// at zero, so a freshly created helper always fetches on its first call.
        /// </summary>
        protected long _cachedInvitableFriendsTimestamp;

        /// <summary>
        /// Sprites built from downloaded profile pictures, keyed by URL; Logout empties this cache.
        /// </summary>
        protected Dictionary<string, Sprite> _cachedProfileImages;
        /// <summary>
        /// Sprites built from named default assets; nothing in this class removes entries, so each
        /// default is loaded once for the instance's lifetime.
        /// </summary>
        protected Dictionary<string, Sprite> _cachedDefaultImages;

        //===========================
        //    CONSTRUCTOR
        //===========================

        public FacebookHelper() {
            // Both image caches are created here, before any coroutine can read them.
            _cachedProfileImages = new Dictionary<string, Sprite>();
            _cachedDefaultImages = new Dictionary<string, Sprite>();

            // Translates the game's event enum into the event names sent by LogAppEvent; a type
            // missing from this map makes the dictionary indexer there throw.
            _appEventStringMap = new Dictionary<AppEventType, string>() { 
                {AppEventType.AchievedLevel, "fb_mobile_level_achieved"},
                {AppEventType.ActivatedApp, "fb_mobile_activate_app"},
                {AppEventType.AddedPaymentInfo, "fb_mobile_add_payment_info"},
                {AppEventType.AddedToCart, "fb_mobile_add_to_cart"},
                {AppEventType.AddedToWishlist, "fb_mobile_add_to_wishlist"},
                {AppEventType.CompletedRegistration, "fb_mobile_complete_registration"},
                {AppEventType.CompletedTutorial, "fb_mobile_tutorial_completion"},
                {AppEventType.InitiatedCheckout, "fb_mobile_initiated_checkout"},
                {AppEventType.Purchased, "fb_mobile_purchase"},
                {AppEventType.Rated, "fb_mobile_rate"},
                {AppEventType.Searched, "fb_mobile_search"},
                {AppEventType.SpentCredits, "fb_mobile_spent_credits"},
                {AppEventType.UnlockedAchievement, "fb_mobile_achievement_unlocked"},
                {AppEventType.ViewedContent, "fb_mobile_content_view"}
            };
        }

        //===========================
        //    STATIC EVENTS
        //===========================

        private static LoginFailed OnLoginFailed = new LoginFailed(delegate(string unnused) {});
        /// <summary>
        /// Every static delegate starts with an empty anonymous method, so the Handle methods can
        /// invoke it without a null check even after all requests have unsubscribed. Being static,
        /// they are shared by every helper instance and every request.
        /// </summary>
        private static LoginSuccess OnLoginFinished = new LoginSuccess(delegate(FBUserProfile unused) {});

        private static LogoutFailed OnLogoutFailed = new LogoutFailed(delegate(string unused) { });
        private static LogoutSuccess OnLogoutFinished = new LogoutSuccess(delegate() { });

        private static ContactsFailed OnGetContactsFailed = new ContactsFailed(delegate(string unused) {});
        private static ContactsSuccess OnGetContactsFinished = new ContactsSuccess(delegate(List<FBUserProfile> unused) {});

        private static ContactsFailed OnGetInvitableContactsFailed = new ContactsFailed(delegate(string unused) {});
        private static ContactsSuccess OnGetInvitableContactsFinished = new ContactsSuccess(delegate(List<FBUserProfile> unused) {});

        private static AddAppRequestFailedInternal OnAddAppRequestFailed = new AddAppRequestFailedInternal(delegate(int unused1, string unused2) {});
        private static AddAppRequestSuccessInternal OnAddAppRequestFinished = new AddAppRequestSuccessInternal(delegate(int unused1, string unused2, List<string> unused3) {});

        private static AppInviteFailed OnAppInviteFailed = new AppInviteFailed(delegate(string unused) {});
        private static AppInviteSuccess OnAppInviteFinished = new AppInviteSuccess(delegate() {});

        private static GetAppLinkFailed OnGetAppLinkFailed = new GetAppLinkFailed(delegate(string unused) {});
        private static GetAppLinkSuccess OnGetAppLinkFinished = new GetAppLinkSuccess(delegate(IDictionary<string, object> unused) {});

        private static FetchDeferredAppLinkDataFailed OnFetchDeferredAppLinkDataFailed = new FetchDeferredAppLinkDataFailed(delegate(string unused) { });
        private static FetchDeferredAppLinkDataSuccess OnFetchDeferredAppLinkDataFinished = new FetchDeferredAppLinkDataSuccess(delegate(IDictionary<string, object> unused) { });

        private static PermissionFailed OnPermissionFailed = new PermissionFailed(delegate(string unused1, string unused2) {});
        private static PermissionSuccess OnPermissionFinished = new PermissionSuccess(delegate(string unused) {});

        private static RemoveAppRequestsFinishedInternal OnRemoveAppRequestsFinished = new RemoveAppRequestsFinishedInternal(delegate(int unused1, List<string> unused2, Dictionary<string, string> unused3) {});

        private static RemoveAppRequestsFromFbuidFailed OnRemoveAppRequestsFromUserIdFailed = new RemoveAppRequestsFromFbuidFailed(delegate(string unused1, string unused2) {});
        private static RemoveAppRequestsFromFbuidFinished OnRemoveAppRequestsFromUserIdFinished = new RemoveAppRequestsFromFbuidFinished(delegate(string unused1, List<string> unused2, Dictionary<string, string> unused3) {});

        private static GetAppRequestFailed OnGetAppRequestFailed = new GetAppRequestFailed(delegate(string unused1, string unused2) {});
        private static GetAppRequestSuccess OnGetAppRequestFinished = new GetAppRequestSuccess(delegate(string unused1, JSONObject unused2) {});

        private static GetAllAppRequestsFailed OnGetAllAppRequestsFailed = new GetAllAppRequestsFailed(delegate(string unused) {});
        private static GetAllAppRequestsSuccess OnGetAllAppRequestsFinished = new GetAllAppRequestsSuccess(delegate(List<JSONObject> unused) {});

        //===========================
        //    CONSTANTS
        //===========================
        const string kUserFriendPermission = "user_friends";

        /// <summary>
        /// PlayerPrefs keys that HandleOnGameContextUpdated writes the permissions and
        /// requested-fields strings under; this class only writes them.
        /// </summary>
        const string kPlayerPrefsFbPermissionsKey = "CachedFbPermissions";
        const string kPlayerPrefsFbFieldsRequestedKey = "CachedFbFieldsRequested";


        //===========================
        //    MEMBER FIELDS
        //===========================

        static bool initialized = false;
        /// <summary>
        /// Set by HandleSoomlaInitialized; until then LogAppEvent drops events rather than calling
        /// the library.
        /// </summary>
        public static bool soomlaInitialized = false;

        /// <summary>
        /// Filled in the constructor and only read by LogAppEvent.
        /// </summary>
        Dictionary<AppEventType, string> _appEventStringMap;

        //===========================
        //    PROPERTIES
        //===========================

        public bool IsConnected {
            get {
                // Asks the library each time instead of caching, so the value follows logins and
                // logouts made anywhere.
                return SoomlaProfile.IsLoggedIn(Provider.FACEBOOK);
            }
        }

        public FBUserProfile MyFBProfile {
            get {
                // Builds a new wrapper around the library's stored profile on every read, so two
                // reads return different objects.
                return new FBUserProfile(SoomlaProfile.S8GetStoredUserProfile(Provider.FACEBOOK));
            }
        }

        public string MyAccessToken {
            get {
                // Precondition for both token properties: the SDK must hold a current access
                // token, since its members are read directly.
                return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            }
        }

        public string MyUserId {
            get {
                return Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
            }
        }

        //===========================
        //    PUBLIC METHODS
        //===========================

        public void Login(LoginSuccess successAction, LoginFailed failedAction) {
            // When already logged in, success is called synchronously with the stored profile, no
            // request is created, and the failure callback is never used.
            if (IsConnected) {
                if (successAction != null) {
                    successAction(new FBUserProfile(SoomlaProfile.S8GetStoredUserProfile(Provider.FACEBOOK)));
                }
                return;
            }

            // Otherwise one login request is submitted; its wrappers call back on the next
            // Facebook login result or failure.
            FacebookLoginRequest loginRequest = new FacebookLoginRequest(successAction, failedAction);
            loginRequest.Submit();
        }

        public void Logout(LogoutSuccess successAction, LogoutFailed failedAction) {
            // The profile-image cache is emptied before the connection check, so it is cleared
            // even when no logout actually happens.
            _cachedProfileImages.Clear();
            // Already logged out counts as success and is reported synchronously without calling
            // the library.
            if (!IsConnected) {
                if (successAction != null) {
                    successAction();
                }
                return;
            }

            FacebookLogoutRequest logoutRequest = new FacebookLogoutRequest(successAction, failedAction);
            logoutRequest.Submit();
        }

        //ask permission

        public void GetFriendsPlayingGame(ContactsSuccess contactSuccessAction, ContactsFailed contactFailedAction, PermissionFailed permissionFailedAction = null) {
            // The contacts request is built first and handed to the permission check, which
            // submits it only once the friends permission is held or has just been granted.
            FacebookGetContactRequest getContactRequest = new FacebookGetContactRequest(contactSuccessAction, contactFailedAction);
            FacebookPostPermissonCheckActionRequest postCheckRequest = new FacebookPostPermissonCheckActionRequest(kUserFriendPermission, getContactRequest, permissionFailedAction);
            postCheckRequest.Submit();
        }

        /// <summary>
        /// The permission-failure callback is optional; contact failures and permission refusals go
        /// to different callbacks.
        /// </summary>
        public void GetInvitableFriends(ContactsSuccess contactsSuccessAction, ContactsFailed contactFailedAction, PermissionFailed permissionFailedAction = null, bool forceRefresh = false) {
            // Refetches when forced, when the cached list is older than the shared refresh delay,
            // or when it is null or empty. Example with a delay of 300: a fetch at time 1000
            // serves a call at 1200 from cache, while a call at 1301 fetches again; an empty
            // cached list always fetches.
            if (forceRefresh || TimeUtils.Now > _cachedInvitableFriendsTimestamp + SharedConstants.Instance.FbInvitableFriendRefreshDelay || _cachedInvitableFriends == null || _cachedInvitableFriends.Count == 0) {
                FacebookGetInvitableContactRequest getInvitableContactRequest = new FacebookGetInvitableContactRequest(contactsSuccessAction, contactFailedAction);

                // The fetch goes through the same permission check as GetFriendsPlayingGame, and
                // its success wrapper refreshes the cache before calling back.
                FacebookPostPermissonCheckActionRequest postCheckRequest = new FacebookPostPermissonCheckActionRequest(kUserFriendPermission, getInvitableContactRequest, permissionFailedAction);
                postCheckRequest.Submit();
            }
            else {
                // A cache hit calls back synchronously with the shared cached list, so
                // contactsSuccessAction must be non-null on this path.
                contactsSuccessAction(_cachedInvitableFriends);
            }
        }


        /// <summary>
        /// Note the argument order: dialogTitle comes before extraData here but after it in the
        /// request constructor; the values are passed by position to the matching parameters below.
        /// </summary>
        public void AddAppRequest(string message, string[] requestees, string dialogTitle, string extraData, AddAppRequestSuccess requestSuccessAction, AddAppRequestFailed requestFailedAction = null, LoginFailed loginFailedAction = null) {
            FacebookAddAppRequestRequest addAppRequestRequest = new FacebookAddAppRequestRequest(message, requestees, extraData, dialogTitle, requestSuccessAction, requestFailedAction);
            FacebookPostLoginActionRequest postLoginRequest = new FacebookPostLoginActionRequest(addAppRequestRequest, loginFailedAction);
            // Submitting the login wrapper runs the add-app request at once when a session exists,
            // or after a successful login otherwise.
            postLoginRequest.Submit();
        }

        public void AppInvite(string appLinkUrl, string previewImageUrl, AppInviteSuccess appInviteSuccessAction, AppInviteFailed appInviteFailedAction, LoginFailed loginFailedAction = null) {
            if (!IsConnected) {
                // When logged out, it logs in first and then calls AppInvite again with the same
                // arguments, so the link below is always built from an open session's user id and
                // profile.
                Login(delegate(FBUserProfile unused) { AppInvite(appLinkUrl, previewImageUrl, appInviteSuccessAction, appInviteFailedAction, loginFailedAction); }, loginFailedAction);
                return;
            }
            // Uses only the first space-separated word of the game's stored user name; when no
            // name is stored it falls back to the Facebook profile's first name. A stored name of
            // two words contributes only its first word.
            string inviterName = UserInfo.Instance.Name;
            if (string.IsNullOrEmpty(inviterName)) {
                inviterName = MyFBProfile.FirstName;
            }
            else {
                inviterName = inviterName.Split(' ')[0];
            }
          
            // Appends the inviter name and the current user id as query parameters. Example: a
            // link L, name N and id 7 give the string L?name=N&fbuid=7.
            string boostrapApplinkString = string.Format("{0}?name={1}&fbuid={2}", appLinkUrl, inviterName, Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
            
            Uri url = null;
            Uri previewUrl = null;


            // If either Uri constructor throws, for example on a malformed string, the failure
            // callback receives the fixed message "Exception" and nothing is sent; that callback
            // is invoked without a null check.
            try {
                url = new Uri(boostrapApplinkString);
                previewUrl = new Uri(previewImageUrl);
            }
            catch (Exception) {
                appInviteFailedAction("Exception");
                return;
            }


            FacebookAppInviteRequest appInviteRequest = new FacebookAppInviteRequest(url, previewUrl, appInviteSuccessAction, appInviteFailedAction);
            // The login wrapper normally finds the session already open here, since the logged-out
            // case returned earlier.
            FacebookPostLoginActionRequest postLoginRequest = new FacebookPostLoginActionRequest(appInviteRequest, loginFailedAction);
            postLoginRequest.Submit();
        }

        /// <summary>
        /// Runs without a login step, so the library is called whether or not a session exists.
        /// </summary>
        public void GetAppLink(GetAppLinkSuccess successAction, GetAppLinkFailed failedAction) {
            FacebookGetAppLinkRequest getAppLinkRequest = new FacebookGetAppLinkRequest(successAction, failedAction);
            getAppLinkRequest.Submit();
        }

        public void FetchDeferredAppLinkData(FetchDeferredAppLinkDataSuccess successAction, FetchDeferredAppLinkDataFailed failedAction) {
            var fetchDeferredAppLinkDataRequest = new FacebookFetchDeferredAppLinkDataRequest(successAction, failedAction);
            fetchDeferredAppLinkDataRequest.Submit();
        }

        /// <summary>
        /// Wrapped in a login request so removal runs only with an open session; the finish
        /// callback receives the library's success list and failure dictionary together.
        /// </summary>
        public void RemoveAppRequest(string[] requestIds, RemoveAppRequestsFinished requestFinishAction, LoginFailed loginFailedAction = null) {
            FacebookRemoveAppRequestsRequest removeAppRequest = new FacebookRemoveAppRequestsRequest(requestIds, requestFinishAction);
            FacebookPostLoginActionRequest postLoginRequest = new FacebookPostLoginActionRequest(removeAppRequest, loginFailedAction);
            postLoginRequest.Submit();
        }

        /// <summary>
        /// All callbacks are optional; with nulls the removal still runs and its result is consumed
        /// silently.
        /// </summary>
        public void RemoveAppRequestFromFbuid(string requester, RemoveAppRequestsFromFbuidFinished requestFinishAction = null, RemoveAppRequestsFromFbuidFailed requestFailedAction = null, LoginFailed loginFailedAction = null) {
            FacebookRemoveAppRequestsFromFbuidRequest removeAppRequest = new FacebookRemoveAppRequestsFromFbuidRequest(requester, requestFinishAction, requestFailedAction);
            FacebookPostLoginActionRequest postLoginRequest = new FacebookPostLoginActionRequest(removeAppRequest, loginFailedAction);
            postLoginRequest.Submit();
        }

        /// <summary>
        /// The request id both selects the request to fetch and filters results, so concurrent
        /// fetches for different ids stay separate.
        /// </summary>
        public void GetAppRequest(string requestId, GetAppRequestSuccess requestSuccessAction, GetAppRequestFailed requestFailedAction, LoginFailed loginFailedAction = null) {
            FacebookGetAppRequestRequest getAppRequestRequest = new FacebookGetAppRequestRequest(requestId, requestSuccessAction, requestFailedAction);
            FacebookPostLoginActionRequest postLoginRequest = new FacebookPostLoginActionRequest(getAppRequestRequest, loginFailedAction);
            postLoginRequest.Submit();
        }

        /// <summary>
        /// Fetches all pending requests behind a login step; a login failure goes to
        /// loginFailedAction, not requestFailedAction.
        /// </summary>
        public void GetAllAppRequests(GetAllAppRequestsSuccess requestSuccessAction, GetAllAppRequestsFailed requestFailedAction, LoginFailed loginFailedAction = null) {
            FacebookGetAllAppRequestsRequest getAllAppRequestsRequest = new FacebookGetAllAppRequestsRequest(requestSuccessAction, requestFailedAction);
            FacebookPostLoginActionRequest postLoginRequest = new FacebookPostLoginActionRequest(getAllAppRequestsRequest, loginFailedAction);
            postLoginRequest.Submit();
        }

        /// <summary>
        /// Coroutine that looks the URL up in the sprite cache, downloads on a miss, and falls back
        /// to the named default asset when no sprite results; a null URL goes straight to the
        /// default. With an empty default name, a failed lookup leaves the image's sprite
        /// unchanged.
        /// </summary>
        public IEnumerator DownloadProfileImage(string url, Image profileImage, string defaultImage = "guide_sam_thumb.png") {
            Sprite cachedSprite = null;

            if (url != null) {
                cachedSprite = _cachedProfileImages.GetValueOrDefault(url);
                if (cachedSprite == null) {
                    // Waits for the download to finish, then reads the cache again, because
                    // DownloadImage stores the sprite rather than returning it.
                    yield return StartCoroutine(DownloadImage(url));
                    cachedSprite = _cachedProfileImages.GetValueOrDefault(url);
                }
            }

            if (cachedSprite == null) {
                // No default name means there is nothing to fall back on, so the coroutine ends
                // without touching the image.
                if (string.IsNullOrEmpty(defaultImage)) {
                    yield break;
                }
                // Yields the default-loading enumerator directly; inside a Unity coroutine this
                // runs it to completion before the next line.
                yield return LoadDefaultSpriteForFbuid(defaultImage);
                if (profileImage != null) {
                    // The default comes from its own cache, which has no entry for that name if
                    // the asset load failed.
                    profileImage.sprite = _cachedDefaultImages.GetValueOrDefault(defaultImage);
                }
            }
            else if (profileImage != null) {
                profileImage.sprite = cachedSprite;
            }
        }

        /// <summary>
        /// Same lookup, download and default fallback as the Image overload, applied to a
        /// SpriteRenderer.
        /// </summary>
        public IEnumerator DownloadProfileImage(string url, SpriteRenderer profileSprite, string defaultImage = "guide_sam_thumb.png") {

            Sprite cachedSprite = _cachedProfileImages.GetValueOrDefault(url);
            if (cachedSprite == null) {
                // Waits for the shared download step and then rereads the URL cache, exactly as
                // the Image overload does.
                yield return StartCoroutine(DownloadImage(url));
                cachedSprite = _cachedProfileImages.GetValueOrDefault(url);
            }

            if (cachedSprite == null) {
                if (string.IsNullOrEmpty(defaultImage)) {
                    yield break;
                }
                yield return LoadDefaultSpriteForFbuid(defaultImage);
                if (profileSprite != null) {
                    profileSprite.sprite = _cachedDefaultImages.GetValueOrDefault(defaultImage);
                }
            }
            else if (profileSprite != null) {
                profileSprite.sprite = cachedSprite;
            }
        }

        /// <summary>
        /// Fetches a texture through the download manager and caches a sprite built from it under
        /// the URL; a failed download caches nothing, which callers see as a miss and answer with
        /// the default image.
        /// </summary>
        IEnumerator DownloadImage(string url) {
            DownloadRequest<Texture2D> request = Singleton<DownloadManager>.Instance.DownloadAsset<Texture2D>(url, false);
            yield return StartCoroutine(request);
            
            Sprite cachedSprite = _cachedProfileImages.GetValueOrDefault(url);
            // The cache is checked again after the wait, so when two downloads of the same URL
            // overlap the one that finished first keeps its sprite.
            if (cachedSprite == null && request.Error == null)
            {
                var texture = request.DownloadAsset;
                // The sprite covers the whole texture with a centered pivot; a 100 by 100 texture
                // gives a rect from 0,0 of size 100 by 100 and a pivot of 0.5, 0.5.
                Sprite image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                _cachedProfileImages.Update(url, image);
            }
        }

        /// <summary>
        /// An empty id uses only the default image; otherwise it builds the Graph picture URL and
        /// hands off to DownloadProfileImage, which can still fall back to the default. The default
        /// name here is null unless given, so by default a failure leaves the image as it was.
        /// </summary>
        public IEnumerator DownloadProfileImageForFbuid(string fbuid, string size, Image profileImage, string defaultImage = null) {
            if (string.IsNullOrEmpty(fbuid)) {
                if (string.IsNullOrEmpty(defaultImage)) {
                    yield break;
                }
                // Loads and caches the default before assigning it, so repeated calls with the
                // same name load the asset once.
                yield return StartCoroutine(LoadDefaultSpriteForFbuid(defaultImage));
                if (profileImage != null) {
                    profileImage.sprite = _cachedDefaultImages.GetValueOrDefault(defaultImage);
                }
            }
            else {
                // The size string goes into the picture URL, so different sizes for the same id
                // are cached as separate entries.
                string url = GraphProfilePictureUrlForFbuid(fbuid, size);
                yield return StartCoroutine(DownloadProfileImage(url, profileImage, defaultImage));
            }
        }

        /// <summary>
        /// Same branching as DownloadProfileImageForFbuid, targeting a SpriteRenderer through the
        /// SpriteRenderer overload of DownloadProfileImage.
        /// </summary>
        public IEnumerator DownloadProfileSpriteForFbuid(string fbuid, string size, SpriteRenderer profileSprite, string defaultImage = null) {
            if (string.IsNullOrEmpty(fbuid)) {
                if (string.IsNullOrEmpty(defaultImage)) { // don't change the image if no default image and fb uid is provided.
                    yield break;
                }
                yield return StartCoroutine(LoadDefaultSpriteForFbuid(defaultImage));
                if (profileSprite != null) {
                    profileSprite.sprite = _cachedDefaultImages.GetValueOrDefault(defaultImage);
                }
            }
            else {
                // The URL is never empty here, because the empty-id case returned through the
                // default branch above.
                string url = GraphProfilePictureUrlForFbuid(fbuid, size);
                yield return StartCoroutine(DownloadProfileImage(url, profileSprite, defaultImage));
            }
        }

        /// <summary>
        /// Loads a named asset once and caches it as a sprite; an entry already present ends the
        /// coroutine immediately.
        /// </summary>
        IEnumerator LoadDefaultSpriteForFbuid(string defaultImage) {
            if (_cachedDefaultImages.ContainsKey(defaultImage)) { yield break;}

            // The asset manager call returns a request that is itself run as a coroutine and
            // waited on below.
            Belsavel.Core.AssetLoadRequest request = Singleton<AssetManager>.Instance.LoadAsset(defaultImage, true);
            yield return StartCoroutine(request);

            // Checked again after the wait because an overlapping load of the same name may have
            // added it; calling Add twice with one key would throw. A load error caches nothing.
            if (!_cachedDefaultImages.ContainsKey(defaultImage) && string.IsNullOrEmpty(request.Error)) {
                var texture = request.Asset<Texture2D>();
                Sprite image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                _cachedDefaultImages.Add(defaultImage, image);
            }
        }

        /// <summary>
        /// True only when user info is available, the user has neither received the first-login
        /// bonus nor logged in to Facebook before, and the bonus is enabled; the availability check
        /// comes first so Instance is not read otherwise.
        /// </summary>
        public bool ShouldAwardLoginIncentive() {
            return UserInfo.IsAvailable()
                && !UserInfo.Instance.ReceivedFbInitialLoginBonus
                && !UserInfo.Instance.LoggedInToFbAtLeastOnce
                && SharedConstants.Instance.FacebookInitialLoginBonusEnabled;
        }

        public string GraphProfilePictureUrlForFbuid(string fbuid, string size = "square") {
            // A null or empty id yields an empty string instead of a URL, which is why callers
            // branch on the id first.
            if (string.IsNullOrEmpty(fbuid)) {
                return string.Empty;
            }

            // Example: id 42 with size large ends in 42/picture?type=large after the Graph host;
            // size defaults to square.
            return "https://graph.facebook.com/" + fbuid + "/picture?type=" + size;
        }

        //description: https://developers.facebook.com/docs/app-events/android
        public void LogAppEvent(AppEventType logEventType, float? valueToSum = null, Dictionary<string, object> parameters = null) {
            // Events logged before Soomla reports initialization are dropped, not queued.
            if (soomlaInitialized) {
                // The enum is turned into a name through the constructor's map before reaching the
                // library, along with the optional value and parameters.
                SoomlaProfile.LogAppEvent(Provider.FACEBOOK, _appEventStringMap[logEventType], valueToSum, parameters);
            }
        }


        //===========================
        //    UNITY METHODS
        //===========================

        void Start() {
            // The static initialized flag means library initialization and the initialized-event
            // subscription happen once across all instances, while the per-instance subscriptions
            // below run on every Start.
            if(!initialized){
                SoomlaProfile.Initialize();

                // Subscribed once only, so soomlaInitialized is set by whichever instance was
                // started first.
                ProfileEvents.OnSoomlaProfileInitialized += HandleSoomlaInitialized;

                initialized = true;
            }

            // Without these subscriptions no static delegate is ever raised and every submitted
            // request waits forever for its result.
            RegisterSoomlaEvents();
            RegisterS8Events();
        }

        protected override void OnDestroy() {
            // Removes the handlers Start added, so a destroyed instance no longer re-raises
            // results onto the shared static delegates.
            UnregisterSoomlaEvents();
            UnregisterS8Events();
            base.OnDestroy();
        }

        //===========================
        //    PRIVATE METHODS
        //===========================

        void RegisterS8Events() {
            // Listens to game-context updates to keep locally stored copies of the Facebook
            // configuration strings.
            GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
        }

        void UnregisterS8Events() {
            GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
        }

        void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys) {
            // Runs on every context update but acts only when the AppConstants key is among the
            // updated keys.
            if (updatedKeys.ContainsKey("AppConstants")) {
                string permissions = Singleton<SharedConstants>.Instance.FbPermissions;
                // Empty values do not overwrite a string already stored in PlayerPrefs, so the
                // last non-empty configuration is kept.
                if (!string.IsNullOrEmpty(permissions)) {
                    PlayerPrefs.SetString(kPlayerPrefsFbPermissionsKey, permissions);
                }

                string fields = Singleton<SharedConstants>.Instance.FbFieldsRequested;
                if (!string.IsNullOrEmpty(fields)) {
                    PlayerPrefs.SetString(kPlayerPrefsFbFieldsRequestedKey, fields);
                }
            }
        }

        /// <summary>
        /// Each Soomla result event gets a handler that filters to Facebook and re-raises on the
        /// matching static delegate; dropping a line here means that delegate never fires and
        /// requests waiting on it never call back.
        /// </summary>
        void RegisterSoomlaEvents() {
            ProfileEvents.OnLoginCancelled += HandleLoginCanceled;
            ProfileEvents.OnLoginFailed += HandleLoginFailed;
            ProfileEvents.OnLoginFinished += HandleLoginFinished;

            ProfileEvents.OnLogoutFailed += HandleLogoutFailed;
            ProfileEvents.OnLogoutFinished += HandleLogoutFinished;

            ProfileEvents.OnGetContactsFailed += HandleGetContactsFailed;
            ProfileEvents.OnGetContactsFinished += HandleGetContactsFinished;

            ProfileEvents.OnGetInvitableContactsFailed += HandleGetInvitableContactsFailed;
            ProfileEvents.OnGetInvitableContactsFinished += HandleGetInvitableContactsFinished;

            ProfileEvents.OnAddAppRequestFailed += HandleAddAppRequestFailed;
            ProfileEvents.OnAddAppRequestFinished += HandleAddAppRequestFinished;

            ProfileEvents.OnAppInviteFailed += HandleAppInviteFailed;
            ProfileEvents.OnAppInviteFinished += HandleAppInviteFinished;

            ProfileEvents.OnGetAppLinkFailed += HandleGetAppLinkFailed;
            ProfileEvents.OnGetAppLinkFinished += HandleGetAppLinkFinished;

            ProfileEvents.OnFetchDeferredAppLinkDataFailed += HandleFetchDeferredAppLinkDataFailed;
            ProfileEvents.OnFetchDeferredAppLinkDataFinished += HandleFetchDeferredAppLinkDataFinished;

            ProfileEvents.OnRequestNewReadPermissonFailed += HandleRequestNewReadPermissionFailed;
            ProfileEvents.OnRequestNewReadPermissonFinished += HandleRequestNewReadPermissionFinished;

            ProfileEvents.OnRemoveAppRequestsFinished += HandleRemoveAppRequestsFinished;

            ProfileEvents.OnRemoveAppRequestsFromUserIdFailed += HandleRemoveAppRequestsFromUserIdFailed;
            ProfileEvents.OnRemoveAppRequestsFromUserIdFinished += HandleRemoveAppRequestsFromUserIdFinished;

            ProfileEvents.OnGetAppRequestFailed += HandleGetAppRequestFailed;
            ProfileEvents.OnGetAppRequestFinished += HandleGetAppRequestFinished;

            ProfileEvents.OnGetAllAppRequestsFailed += HandleGetAllAppRequestsFailed;
            ProfileEvents.OnGetAllAppRequestsFinished += HandleGetAllAppRequestsFinished;
        }

        /// <summary>
        /// Mirrors RegisterSoomlaEvents one for one and also detaches the initialization handler.
        /// </summary>
        void UnregisterSoomlaEvents() {
            ProfileEvents.OnLoginCancelled -= HandleLoginCanceled;
            ProfileEvents.OnLoginFailed -= HandleLoginFailed;
            ProfileEvents.OnLoginFinished -= HandleLoginFinished;

            ProfileEvents.OnLogoutFailed -= HandleLogoutFailed;
            ProfileEvents.OnLogoutFinished -= HandleLogoutFinished;

            ProfileEvents.OnGetContactsFailed -= HandleGetContactsFailed;
            ProfileEvents.OnGetContactsFinished -= HandleGetContactsFinished;

            ProfileEvents.OnGetInvitableContactsFailed -= HandleGetInvitableContactsFailed;
            ProfileEvents.OnGetInvitableContactsFinished -= HandleGetInvitableContactsFinished;

            ProfileEvents.OnAddAppRequestFailed -= HandleAddAppRequestFailed;
            ProfileEvents.OnAddAppRequestFinished -= HandleAddAppRequestFinished;

            ProfileEvents.OnAppInviteFailed -= HandleAppInviteFailed;
            ProfileEvents.OnAppInviteFinished -= HandleAppInviteFinished;

            ProfileEvents.OnGetAppLinkFailed -= HandleGetAppLinkFailed;
            ProfileEvents.OnGetAppLinkFinished -= HandleGetAppLinkFinished;

            ProfileEvents.OnFetchDeferredAppLinkDataFailed -= HandleFetchDeferredAppLinkDataFailed;
            ProfileEvents.OnFetchDeferredAppLinkDataFinished -= HandleFetchDeferredAppLinkDataFinished;

            ProfileEvents.OnRequestNewReadPermissonFailed -= HandleRequestNewReadPermissionFailed;
            ProfileEvents.OnRequestNewReadPermissonFinished -= HandleRequestNewReadPermissionFinished;

            ProfileEvents.OnRemoveAppRequestsFinished -= HandleRemoveAppRequestsFinished;

            ProfileEvents.OnRemoveAppRequestsFromUserIdFailed -= HandleRemoveAppRequestsFromUserIdFailed;
            ProfileEvents.OnRemoveAppRequestsFromUserIdFinished -= HandleRemoveAppRequestsFromUserIdFinished;

            ProfileEvents.OnGetAppRequestFailed -= HandleGetAppRequestFailed;
            ProfileEvents.OnGetAppRequestFinished -= HandleGetAppRequestFinished;

            ProfileEvents.OnGetAllAppRequestsFailed -= HandleGetAllAppRequestsFailed;
            ProfileEvents.OnGetAllAppRequestsFinished -= HandleGetAllAppRequestsFinished;

            ProfileEvents.OnSoomlaProfileInitialized -= HandleSoomlaInitialized;
        }

        /// <summary>
        /// Flips the static flag that LogAppEvent checks; it is never cleared.
        /// </summary>
        void HandleSoomlaInitialized() {
            soomlaInitialized = true;
        }

        /// <summary>
        /// Cancellation has no delegate of its own and is reported to login requests as a failure
        /// with a fixed message.
        /// </summary>
        void HandleLoginCanceled(Provider provider, string payload) {
            if (provider == Provider.FACEBOOK) {
                // Send user failed to login if cancelled
                OnLoginFailed("User cancelled");
            }
        }

        void HandleLoginFailed(Provider provider, string message, string payload) {
            if (provider == Provider.FACEBOOK) {
                OnLoginFailed(message);
            }
        }

        /// <summary>
        /// Wraps the library profile once and passes the same FBUserProfile to every subscribed
        /// login request.
        /// </summary>
        void HandleLoginFinished(UserProfile profile, string payload) {
            if (profile.Provider == Provider.FACEBOOK) { //double checking if the profile passed back is Facebook
                FBUserProfile FBUserProfile = new FBUserProfile(profile);

                OnLoginFinished(FBUserProfile);
            }
        }

        void HandleLogoutFailed(Provider provider, string message) {
            if (provider == Provider.FACEBOOK) {
                // Drops the invitable-friends cache on both logout outcomes, so the next
                // GetInvitableFriends call fetches again.
                _cachedInvitableFriends = null;
                OnLogoutFailed(message);
            }
        }

        void HandleLogoutFinished(Provider provider) {
            if (provider == Provider.FACEBOOK) {
                // Clears the cache before notifying requests, so a logout callback that asks for
                // invitable friends triggers a fresh fetch.
                _cachedInvitableFriends = null;
                OnLogoutFinished();
            }
        }

        /// <summary>
        /// The page-position flag and payload are discarded; requests receive only the message.
        /// </summary>
        void HandleGetContactsFailed(Provider provider, string message, bool fromStart, string payload) {
            if (provider == Provider.FACEBOOK) {
                OnGetContactsFailed(message);
            }
        }

        void HandleGetContactsFinished(Provider provider, SocialPageData<UserProfile> contactsList, string payload) {
            if (provider == Provider.FACEBOOK) {
                List<FBUserProfile> FbUserProfileList = new List<FBUserProfile>();
                // Converts each profile on the page into an FBUserProfile; only the page data is
                // passed on, so paging details from the library do not reach requests.
                foreach (var profile in contactsList.PageData) {
                    FbUserProfileList.Add(new FBUserProfile(profile));
                }
                OnGetContactsFinished(FbUserProfileList);
            }
        }

        void HandleGetInvitableContactsFailed(Provider provider, string message, bool fromStart, string payload) {
            if (provider == Provider.FACEBOOK) {
                OnGetInvitableContactsFailed(message);
            }
        }

        /// <summary>
        /// Same conversion as the contacts handler; the invitable request's success wrapper is what
        /// stores the resulting list in the cache.
        /// </summary>
        void HandleGetInvitableContactsFinished(Provider provider, SocialPageData<UserProfile> contactsList, string payload) {
            if (provider == Provider.FACEBOOK) {
                List<FBUserProfile> FbUserProfileList = new List<FBUserProfile>();
                foreach (var profile in contactsList.PageData) {
                    FbUserProfileList.Add(new FBUserProfile(profile));
                }
                OnGetInvitableContactsFinished(FbUserProfileList);
            }
        }

        /// <summary>
        /// Passes the library's internal id through unchanged so each add-app-request wrapper can
        /// pick out its own result.
        /// </summary>
        void HandleAddAppRequestFailed(Provider provider, int internalRequestId, string message) {
            if (provider == Provider.FACEBOOK) {
                OnAddAppRequestFailed(internalRequestId, message);
            }
        }

        /// <summary>
        /// The id, the request id and the recipient list are forwarded as received; only the id is
        /// used for matching.
        /// </summary>
        void HandleAddAppRequestFinished(Provider provider, int internalRequestId, string requestId, List<string> recipients) {
            if (provider == Provider.FACEBOOK) {
                OnAddAppRequestFinished(internalRequestId, requestId, recipients);
            }
        }

        void HandleAppInviteFailed(Provider provider, string message) {
            if (provider == Provider.FACEBOOK) {
                OnAppInviteFailed(message);
            }
        }

        /// <summary>
        /// Invite results carry no id, so every subscribed invite request receives this completion.
        /// </summary>
        void HandleAppInviteFinished(Provider provider) {
            if (provider == Provider.FACEBOOK) {
                OnAppInviteFinished();
            }
        }

        void HandleGetAppLinkFailed(Provider provider, string message) {
            if (provider == Provider.FACEBOOK) {
                OnGetAppLinkFailed(message);
            }
        }

        /// <summary>
        /// The returned dictionary is forwarded without inspection to whichever app-link request is
        /// subscribed.
        /// </summary>
        void HandleGetAppLinkFinished(Provider provider, IDictionary<string, object> returnValue) {
            if (provider == Provider.FACEBOOK) {
                OnGetAppLinkFinished(returnValue);
            }
        }

        void HandleFetchDeferredAppLinkDataFailed(Provider provider, string message) {
            if (provider == Provider.FACEBOOK) {
                OnFetchDeferredAppLinkDataFailed(message);
            }
        }

        /// <summary>
        /// Deferred app-link data is forwarded as received, the same way as the app-link result.
        /// </summary>
        void HandleFetchDeferredAppLinkDataFinished(Provider provider, IDictionary<string, object> returnValue) {
            if (provider == Provider.FACEBOOK) {
                OnFetchDeferredAppLinkDataFinished(returnValue);
            }
        }
        /// <summary>
        /// Both permission handlers pass the permission name along, which the permission request
        /// uses as its filter.
        /// </summary>
        void HandleRequestNewReadPermissionFailed(Provider provider, string permission, string message) {
            if (provider == Provider.FACEBOOK) {
                OnPermissionFailed(permission, message);
            }
        }

        void HandleRequestNewReadPermissionFinished(Provider provider, string permission) {
            if (provider == Provider.FACEBOOK) {
                OnPermissionFinished(permission);
            }
        }

        /// <summary>
        /// Forwards the removal id so the matching removal request, and only that one, completes.
        /// </summary>
        void HandleRemoveAppRequestsFinished(Provider provider, int internalRequestId, List<string> successList, Dictionary<string, string> failedDict) {
            if (provider == Provider.FACEBOOK) {
                OnRemoveAppRequestsFinished(internalRequestId, successList, failedDict);
            }
        }

        /// <summary>
        /// Carries the requester string that FacebookRemoveAppRequestsFromFbuidRequest matches on.
        /// </summary>
        void HandleRemoveAppRequestsFromUserIdFailed(Provider provider, string requester, string message) {
            if (provider == Provider.FACEBOOK) {
                OnRemoveAppRequestsFromUserIdFailed(requester, message);
            }
        }

        void HandleRemoveAppRequestsFromUserIdFinished(Provider provider, string requester, List<string> successList, Dictionary<string, string> failedDict) {
            if (provider == Provider.FACEBOOK) {
                OnRemoveAppRequestsFromUserIdFinished(requester, successList, failedDict);
            }
        }

        /// <summary>
        /// The request id travels with the failure so only the fetch for that id completes.
        /// </summary>
        void HandleGetAppRequestFailed(Provider provider, string requestId, string message) {
            if (provider == Provider.FACEBOOK) {
                OnGetAppRequestFailed(requestId, message);
            }
        }

        void HandleGetAppRequestFinished(Provider provider, string requestId, JSONObject requestJson) {
            if (provider == Provider.FACEBOOK) {
                OnGetAppRequestFinished(requestId, requestJson);
            }
        }

        /// <summary>
        /// No id is carried, so every subscribed all-requests fetch receives this failure.
        /// </summary>
        void HandleGetAllAppRequestsFailed(Provider provider, string message) {
            if (provider == Provider.FACEBOOK) {
                OnGetAllAppRequestsFailed(message);
            }
        }

        /// <summary>
        /// The request list is forwarded unchanged to every subscribed all-requests fetch.
        /// </summary>
        void HandleGetAllAppRequestsFinished(Provider provider, List<JSONObject> requests) {
            if (provider == Provider.FACEBOOK) {
                OnGetAllAppRequestsFinished(requests);
            }
        }
    }
}
