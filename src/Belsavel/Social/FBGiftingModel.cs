/*
 * Manages Facebook gifting and help requests on the client. It filters the friend lists offered
 * for sending and caps each send or accept batch by the allowances read from FacebookUserInfo. It
 * records each action as a change event on the ChangeEventController, and in News when accepting,
 * before opening the native app-request dialog through FacebookHelper. In-memory cooldown expiry
 * times per Facebook user id hide invitable friends after a request until the time passes. Each
 * send or accept path charges the matching FacebookUserInfo counters after queuing its change
 * event, and each Add*ChangeEvent helper raises SocialChanged so listeners can refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.GameContext;
using Belsavel.Social.ChangeEvents;

namespace Belsavel.Social
{
    /// <summary>
    /// Registers itself as the observer for the request sent by PollNewsMessage.
    /// </summary>
    public class FBGiftingModel : Singleton<FBGiftingModel>, IAPIRequestObserver
    {
        /// <summary>
        /// AppStrings key; a non-empty value found for it replaces the message in SendRequests,
        /// even one the caller passed in.
        /// </summary>
        const string kSendRequestStringKey  = "FB:GIFTING:SEND_QS_REQUEST";

        /// <summary>
        /// Maps a Facebook user id to the TimeUtils.Now value at which its cooldown ends. Only
        /// RequestSendableInvitableFriends reads it, hiding a friend while Now is still below that
        /// value.
        /// </summary>
        Dictionary<string, long> _fbuidToCooldown;

        [SerializeField]
        int _timeLimitPerRequest;

        public delegate void FetchInvitableFriendsCallbackSuccess(List<IFBUserProfile> contactsData);
        public delegate void FetchInvitableFriendsCallbackFailed(string message);

        /// <summary>
        /// Starts with an empty delegate so raising it with no subscribers does not throw.
        /// </summary>
        public static event System.Action SocialChanged = delegate {};

        /// <summary>
        /// The observer callbacks in this class are empty, so the response to this request causes
        /// no change here.
        /// </summary>
        public void PollNewsMessage()
        {
            GetNewsMessage request = new GetNewsMessage();
            StormAPI.Instance.PerformRequest(request, this);
        }

        /// <summary>
        /// Creates the dictionary on first read so callers never see null; assigning null makes the
        /// next read start over with an empty map.
        /// </summary>
        Dictionary<string, long> FbuidToCooldown
        {
            get
            {
                if (_fbuidToCooldown == null)
                {
                    _fbuidToCooldown = new Dictionary<string, long>();
                }
                return _fbuidToCooldown;
            }

            set { _fbuidToCooldown = value; }
        }

        /// <summary>
        /// Only filters: returns received gifts not yet marked accepted and accepts nothing.
        /// AcceptAndResendGifts does the accepting.
        /// </summary>
        public List<GiftMessage> AcceptAndResendGiftEntries()
        {
            List<GiftMessage> giftEntries = new List<GiftMessage>();

            foreach (GiftMessage gift in News.Instance.ReceivedGifts())
            {
                if (!gift.hasAcceptedGift) giftEntries.Add(gift);
            }

            return giftEntries;
        }

        /// <summary>
        /// Returns received requests whose hasAcceptedRequest is false; nothing is changed.
        /// </summary>
        public List<ReceivedRequestMessage> RequestEntries()
        {
            List<ReceivedRequestMessage> requestEntries = new List<ReceivedRequestMessage>();

            foreach (ReceivedRequestMessage request in News.Instance.ReceivedRequests())
            {
                if (!request.hasAcceptedRequest) requestEntries.Add(request);
            }

            return requestEntries;
        }

        /// <summary>
        /// RequestAllSendableFriends appends invitable friends directly to the list returned here.
        /// </summary>
        public List<IFBUserProfile> AvailableFriendsPlayingGame()
        {
            return FacebookFriendsPlayingGame.Instance.RequestableFriends();
        }

        /// <summary>
        /// Both the error callback and the permission callback reduce to failed(message), so the
        /// caller cannot tell them apart.
        /// </summary>
        public void RequestSendableInvitableFriends(FetchInvitableFriendsCallbackSuccess success, FetchInvitableFriendsCallbackFailed failed)
        {            
            FacebookHelper.Instance.GetInvitableFriends(contactsData =>
            {
                List<IFBUserProfile> contactProfiles = new List<IFBUserProfile>();
                foreach (var profile in contactsData)
                {
                    // skip adding profiles that are still in cooldown
                    if ((FbuidToCooldown.ContainsKey(profile.Fbuid) && TimeUtils.Now < FbuidToCooldown[profile.Fbuid]))
                    {
                        continue;
                    }
                    
                    contactProfiles.Add(profile);
                }
                success(contactProfiles);
            },
            message =>
            {
                failed(message);
            },
            (permission, message) =>
            {
                failed(message);
            },
            false);
        }

        /// <summary>
        /// Playing friends come first in the result, followed by invitable ones. If the invitable
        /// fetch fails, only failed is called and no playing friends are returned.
        /// </summary>
        public void RequestAllSendableFriends(FetchInvitableFriendsCallbackSuccess success, FetchInvitableFriendsCallbackFailed failed)
        {
            RequestSendableInvitableFriends(
                (List<IFBUserProfile> sendableInvitableFriends) =>
                {
                    List<IFBUserProfile> allFriends = AvailableFriendsPlayingGame();
                    allFriends.AddRange(sendableInvitableFriends);
                    success(allFriends);
                },
                (message) =>
                {
                    failed(message);
                });
        }

        /// Send requests enumerable limits the amount sent to the number constrained by FBUserInfo
        public void SendRequests(IEnumerable<string> fbuidsEnumerable, int timeLimitPerRequest, int sendRequestItemId,
                                 string message = null,
                                 string dialogTitle = "Send", string extraData = null,
                                 System.Action<int> successfulSendAction = null,
                                 System.Action sendAskForHelpLimitReachedAction = null)
        {
            // The default applies only to a null or empty message, and the AppStrings value below
            // can still override it.
            if (string.IsNullOrEmpty(message))
            {
                message = "Send request";
            }

            // A zero or negative allowance ends the call through the limit callback without
            // sending anything or touching cooldowns.
            int maxNumRequests = FacebookUserInfo.Instance.NumAskForHelpSendRequestsAllowed;

            if (maxNumRequests <= 0)
            {
                if (sendAskForHelpLimitReachedAction == null)
                {
                    // A no-op stands in for a missing callback so the call below needs no null
                    // check.
                    sendAskForHelpLimitReachedAction = () => {};
                }
                sendAskForHelpLimitReachedAction();
                return;
            }

            string sendRequestMessage = AppStrings.Instance.StringForKey(kSendRequestStringKey);
            if (!string.IsNullOrEmpty(sendRequestMessage))
            {
                message = sendRequestMessage;
            }

            // Count() and Take() each enumerate the source, so a lazy sequence runs twice. With an
            // allowance of 3 and 5 ids, only the first 3 are sent.
            int numFriends = Mathf.Min(maxNumRequests, fbuidsEnumerable.Count());

            var fbuids = fbuidsEnumerable.Take(numFriends).ToArray();

            // Empty input returns without calling either callback.
            if (fbuids.Length == 0)
            {
                return;
            }

            // Flags playing recipients as cantSendRequest, sets their cooldowns and queues the
            // change event, all before the dialog opens.
            AddSendRequestChangeEvent(fbuids, sendRequestItemId, timeLimitPerRequest);

            // Each expiry is Now plus timeLimitPerRequest. For example, Now 5000 with a limit of
            // 3600 gives 8600.
            for (int i = 0; i < fbuids.Length; i++)
            {
                string fbuid = fbuids[i];
                FbuidToCooldown[fbuid] = TimeUtils.Now + timeLimitPerRequest;
            }

            // Receives the capped count and runs before the native dialog opens, so it does not
            // mean Facebook delivered anything.
            if (successfulSendAction != null)
            {
                successfulSendAction(fbuids.Length);
            }

            // Decrement the user's request limit
            Singleton<FacebookUserInfo>.Instance.OnAskForHelpSent(fbuids.Length);

            // The returned list is discarded. The call is made only for its callback, which flags
            // each recipient who plays the game.
            ProfileIdsFromFBUID(fbuids, SetFriendCantSendRequest);

            // Send the native request after the client side change event has been added
            FacebookHelper.AddAppRequestSuccess dSuccess = (requestId, recipients) => { DidAddAppRequestSuccessSendRequest(requestId, recipients); };
            // Only a success handler is passed, and it forwards to an empty method.
            FacebookHelper.Instance.AddAppRequest(message, fbuids, dialogTitle, extraData, dSuccess);
        }

        // Send requests enumerable limits the amount sent to the number constrained by FBUserInfo
        public void SendGift(IEnumerable<string> fbuidsEnumerable, int sendGiftItemId,
                                 string message = null,
                                 string dialogTitle = "Send", string extraData = null,
                                 System.Action<int> successfulSendAction = null,
                                 System.Action sendLimitReachedAction = null)
        {
            // Unlike SendRequests, this path has no AppStrings override of the message.
            if (string.IsNullOrEmpty(message))
            {
                message = "Send gift";
            }

            // Uses the gift-send allowance. Gifts set no cooldown, so they never hide anyone from
            // RequestSendableInvitableFriends.
            int maxNumRequests = FacebookUserInfo.Instance.NumGiftSendRequestsAllowed;

            if (maxNumRequests <= 0)
            {
                if (sendLimitReachedAction == null)
                {
                    sendLimitReachedAction = () => {};
                }

                sendLimitReachedAction();
                return;
            }

            // Caps the batch the same way SendRequests does: an allowance of 2 with 4 ids keeps
            // the first 2.
            int numFriends = Mathf.Min(maxNumRequests, fbuidsEnumerable.Count());

            var fbuids = fbuidsEnumerable.Take(numFriends).ToArray();

            if (fbuids.Length == 0)
            {
                return;
            }

            // Flags playing recipients as cantSendGift and queues a SendGiftChangeEvent before the
            // dialog opens.
            AddSendGiftChangeEvent(fbuids, sendGiftItemId);

            if (successfulSendAction != null)
            {
                successfulSendAction(fbuids.Length);
            }

            // Decrement the user's gift limit
            Singleton<FacebookUserInfo>.Instance.OnGiftsSent(fbuids.Length);

            // Send the native request after the client side change event has been added
            FacebookHelper.AddAppRequestSuccess dSuccess = (requestId, recipients) => { DidAddAppRequestSuccessSendGift(requestId, recipients); };
            FacebookHelper.Instance.AddAppRequest(message, fbuids, dialogTitle, extraData, dSuccess);
        }

        // Accept request enumerable limits the amount sent to the number constrained by FBUserInfo
        public void AcceptRequests(IEnumerable<string> requestIds, 
                                   string message = null,
                                   string dialogTitle = "Accept", string extraData = null,
                                   System.Action<int> successfulSendAction = null,
                                   System.Action acceptAskForHelpOrSendGiftLimitReachedAction = null)
        {
            if (string.IsNullOrEmpty(message))
            {
                message = "Accept request";
            }

            // Both counters are charged below for each accepted request, so the cap is the smaller
            // allowance. For example, a gift allowance of 5 and a help-accept allowance of 2 cap
            // the batch at 2.
            int maxGiftRequestsToAccept = FacebookUserInfo.Instance.NumGiftSendRequestsAllowed;
            int maxAskForHelpRequestsToAccept = FacebookUserInfo.Instance.NumAskForHelpAcceptRequestsAllowed;
            int maxNumRequestsToAccept = Mathf.Min(maxGiftRequestsToAccept, maxAskForHelpRequestsToAccept);

            if (maxNumRequestsToAccept <= 0)
            {
                if (acceptAskForHelpOrSendGiftLimitReachedAction == null)
                {
                    acceptAskForHelpOrSendGiftLimitReachedAction = () => {};
                }

                acceptAskForHelpOrSendGiftLimitReachedAction();
                return;
            }

            // Ids that match no received request are skipped and do not count toward the cap.
            var receivedRequests = News.Instance.ReceivedRequests();

            HashSet<string> senderFbuids = new HashSet<string>();

            // Construct the filteredRequests
            List<ReceivedRequestMessage> filteredRequests = new List<ReceivedRequestMessage>();
            int requestsToAccept = 0;

            foreach (string requestId in requestIds)
            {
                ReceivedRequestMessage requestFound = null;

                foreach (var request in receivedRequests)
                {
                    if (request.requestId == requestId) // a not so great lookup
                    {
                        requestFound = request;
                        break;
                    }
                }

                if (requestFound == null) continue;

                // A request with a null sender id is still accepted but adds no dialog recipient.
                // The HashSet makes two requests from the same sender yield one recipient.
                if (requestFound.senderFbuid != null)
                {
                    FacebookHelper.Instance.RemoveAppRequestFromFbuid(requestFound.senderFbuid);
                    senderFbuids.Add(requestFound.senderFbuid);
                }

                filteredRequests.Add(requestFound);
                requestsToAccept++;

                // The check runs after adding, so with a cap of 2 the loop stops right after the
                // second match.
                if (requestsToAccept >= maxNumRequestsToAccept)
                {
                    break;
                }
            }

            // If nothing matched, no change event is queued, no callback runs and no counter is
            // charged.
            if (filteredRequests.Count > 0)
            {
                AddAcceptRequestChangeEvent(filteredRequests);

                if (successfulSendAction != null)
                {
                    successfulSendAction(filteredRequests.Count);
                }

                Singleton<FacebookUserInfo>.Instance.OnAskForHelpAccepted(filteredRequests.Count);
                Singleton<FacebookUserInfo>.Instance.OnGiftsSent(filteredRequests.Count);
            }

            // The dialog recipients are the distinct senders, and the HashSet copy gives no
            // guaranteed order.
            if (senderFbuids.Count > 0)
            {
                string[] fbuidsArray = new string[senderFbuids.Count];
                senderFbuids.CopyTo(fbuidsArray);

                FacebookHelper.AddAppRequestSuccess dSuccess = (requestId, recipients) => { DidAddAppRequestSuccessAcceptRequest(requestId, recipients); };
                FacebookHelper.Instance.AddAppRequest(message, fbuidsArray, dialogTitle, extraData, dSuccess);
            }
        }

        public void AcceptAndResendGifts(IEnumerable<string> giftIds, 
                                         System.Action<int, int> receivedGiftAction,
                                         string message = null,
                                         string dialogTitle = "Accept", string extraData = null,
                                         System.Action<int> successfulSendAction = null,
                                         System.Action acceptGiftlimitReachedAction = null)
        {
            if (string.IsNullOrEmpty(message))
            {
                message = "Accept gift";
            }

            // Only the gift-accept allowance caps this batch, yet OnGiftsSent is also charged
            // below for the same count.
            int maxGiftRequestsToAccept = FacebookUserInfo.Instance.NumGiftAcceptRequestsAllowed;

            if (maxGiftRequestsToAccept <= 0)
            {
                if (acceptGiftlimitReachedAction == null)
                {
                    acceptGiftlimitReachedAction = () => {};
                }

                acceptGiftlimitReachedAction();
                return;
            }

            var receivedGifts = News.Instance.ReceivedGifts();

            HashSet<string> senderFbuids = new HashSet<string>();

            // Construct the filteredRequests
            List<GiftMessage> filteredGifts = new List<GiftMessage>();
            int giftsToAccept = 0;

            foreach (string giftId in giftIds)
            {
                // Checking before the lookup stops the loop once the cap is met, so no further ids
                // are searched.
                if (giftsToAccept >= maxGiftRequestsToAccept)
                {
                    break;
                }

                GiftMessage requestFound = null;

                foreach (var request in receivedGifts)
                {
                    if (request.giftId == giftId) // a not so great lookup
                    {
                        requestFound = request;
                        break;
                    }
                }

                if (requestFound == null) continue;

                filteredGifts.Add(requestFound);
                giftsToAccept++;

                // Unlike AcceptRequests, an empty sender id counts as missing here, so the gift is
                // accepted without a dialog recipient.
                if (string.IsNullOrEmpty(requestFound.senderFbuid)) continue;

                FacebookHelper.Instance.RemoveAppRequestFromFbuid(requestFound.senderFbuid);
                senderFbuids.Add(requestFound.senderFbuid);
            }

            if (filteredGifts.Count > 0)
            { 
                // receivedGiftAction runs once per gift inside this call, before
                // successfulSendAction.
                AddCollectAndResendGiftChangeEvent(filteredGifts, receivedGiftAction);

                if (successfulSendAction != null)
                {
                    successfulSendAction(filteredGifts.Count);
                }

                Singleton<FacebookUserInfo>.Instance.OnGiftsAccepted(filteredGifts.Count);
                Singleton<FacebookUserInfo>.Instance.OnGiftsSent(filteredGifts.Count);
            }

            if (senderFbuids.Count > 0)
            {
                string[] fbuidsArray = new string[senderFbuids.Count];
                senderFbuids.CopyTo(fbuidsArray);

                FacebookHelper.AddAppRequestSuccess dSuccess = (requestId, recipients) => { DidAddAppRequestSuccessAcceptRequest(requestId, recipients); };
                FacebookHelper.Instance.AddAppRequest(message, fbuidsArray, dialogTitle, extraData, dSuccess);
            }
        }

        /// <summary>
        /// Every recipient gets a cooldown, but only those found playing the game contribute a
        /// profile id. If none play, no change event is queued, but SocialChanged is still raised.
        /// </summary>
        void AddSendRequestChangeEvent(string[] recipients, int sendRequestItemId, int timeLimitPerRequest)
        {
            var requestProfileIds = new List<string>();

            for (var i = 0; i < recipients.Length; i++)
            {
                var recipient = recipients[i];
                var playingFriend = FacebookFriendsPlayingGame.Instance.FriendForFbuid(recipient);

                if (playingFriend != null)
                {
                    requestProfileIds.Add(playingFriend.profileId);
                    playingFriend.cantSendRequest = true;
                }
            }

            foreach (var recipient in recipients)
            {
                FbuidToCooldown[recipient] = TimeUtils.Now + timeLimitPerRequest;
            }

            if (requestProfileIds.Count > 0)
            {
                var sendRequestChangeEventMessage = new SendRequestChangeEventMessage(requestProfileIds, sendRequestItemId);
                Singleton<Belsavel.Core.ChangeEvents.ChangeEventController>.Instance.AddChangeEvent(sendRequestChangeEventMessage);
            }

            SocialChanged();
        }

        void DidAddAppRequestSuccessSendRequest(string requestId, List<string> recipients)
        {
        }

        /// <summary>
        /// Gives non-playing recipients no change-event entry. SocialChanged fires even when the
        /// list is empty.
        /// </summary>
        void AddSendGiftChangeEvent(string[] recipients, int sendGiftItemId)
        {
            var requestProfileIds = new List<string>();

            for (var i = 0; i < recipients.Length; i++)
            {
                var recipient = recipients[i];
                var playingFriend = FacebookFriendsPlayingGame.Instance.FriendForFbuid(recipient);

                if (playingFriend != null)
                {
                    requestProfileIds.Add(playingFriend.profileId);
                    playingFriend.cantSendGift = true;
                }
            }

            if (requestProfileIds.Count > 0)
            {
                var sendGiftChangeEventMessage = new SendGiftChangeEventMessage(requestProfileIds, sendGiftItemId);
                Singleton<Belsavel.Core.ChangeEvents.ChangeEventController>.Instance.AddChangeEvent(sendGiftChangeEventMessage);
            }

            SocialChanged();
        }

        void DidAddAppRequestSuccessSendGift(string requestId, List<string> recipients)
        {
        }

        /// <summary>
        /// The two lists stay parallel by index. Each request is removed from News as it is added,
        /// so RequestEntries no longer returns it.
        /// </summary>
        void AddAcceptRequestChangeEvent(List<ReceivedRequestMessage> requestsToSend)
        {
            List<string> requestIds = new List<string>();
            List<string> friendProfileIds = new List<string>();

            foreach (var requestToSend in requestsToSend)
            {
                requestIds.Add(requestToSend.requestId);
                friendProfileIds.Add(requestToSend.senderProfileId);

                News.Instance.RemoveRequestById(requestToSend.requestId);
            }

            var acceptRequestChangeEventMessage = new AcceptRequestChangeEventMessage(requestIds, friendProfileIds);
            Singleton<Belsavel.Core.ChangeEvents.ChangeEventController>.Instance.AddChangeEvent(acceptRequestChangeEventMessage);

            SocialChanged();
        }

        void DidAddAppRequestSuccessAcceptRequest(string requestId, List<string> recipients)
        {
        }

        /// <summary>
        /// Removes each gift from News and reports its itemId and itemQuantity through
        /// receivedGiftAction. A sender who plays the game is flagged cantSendGift, matching the
        /// gift AcceptAndResendGifts sends back to that sender.
        /// </summary>
        void AddCollectAndResendGiftChangeEvent(IEnumerable<GiftMessage> giftsToResend, System.Action<int, int> receivedGiftAction)
        {
            List<string> giftIds = new List<string>();
            List<string> senderProfileIds = new List<string>();

            foreach (var giftToSend in giftsToResend)
            {
                giftIds.Add(giftToSend.giftId);
                senderProfileIds.Add(giftToSend.senderProfileId);
                News.Instance.RemoveGiftById(giftToSend.giftId);
                if(receivedGiftAction != null)
                {
                    receivedGiftAction(giftToSend.itemId, giftToSend.itemQuantity);
                }

                if (string.IsNullOrEmpty(giftToSend.senderFbuid)) continue;

                var playingFriend = FacebookFriendsPlayingGame.Instance.FriendForFbuid(giftToSend.senderFbuid);

                if (playingFriend != null)
                {
                    playingFriend.cantSendGift = true;
                }
            }

            var collectAndResendGiftChangeEventMessage = new CollectAndResendGiftChangeEventMessage(giftIds, senderProfileIds);
            Singleton<Belsavel.Core.ChangeEvents.ChangeEventController>.Instance.AddChangeEvent(collectAndResendGiftChangeEventMessage);

            SocialChanged();
        }

        /// <summary>
        /// Returns profile ids in input order for recipients who play the game, calling
        /// friendMessageAdded for each one. Non-players are skipped without a callback.
        /// </summary>
        List<string> ProfileIdsFromFBUID(IEnumerable<string> fbuids, System.Action<FacebookFriendPlayingGameMessage> friendMessageAdded = null)
        {
            if (friendMessageAdded == null)
            {
                friendMessageAdded = (friend) => {};
            }

            var recipientProfileIds = new List<string>();

            foreach (var recipient in fbuids)
            {
                var playingFriend = FacebookFriendsPlayingGame.Instance.FriendForFbuid(recipient);

                if (playingFriend != null)
                {
                    recipientProfileIds.Add(playingFriend.profileId);
                    friendMessageAdded(playingFriend);
                }
            }

            return recipientProfileIds;
        }

        /// <summary>
        /// Callback for ProfileIdsFromFBUID that hides the friend from further send-request
        /// choices.
        /// </summary>
        void SetFriendCantSendRequest(FacebookFriendPlayingGameMessage friendMessage)
        {
            friendMessage.cantSendRequest = true;
        }

        #region IAPIRequestObserver implementation
        /// <summary>
        /// Both observer callbacks are empty, so a success or error for PollNewsMessage changes
        /// nothing in this class.
        /// </summary>
        public void OnAPIRequestSuccess(IAPIRequest request, ResponseMessage response)
        {
        }

        public void OnAPIRequestError(IAPIRequest request, ResponseMessage response)
        {
        }
        #endregion
    }
}
