/*
 * Runs the inbox dialog that lists friends' life requests and gifts. Present first polls news and
 * group data when both the cached data and this class's last poll are older than the configured
 * intervals, then queues ShowView, which builds a portrait or landscape dialog. When the dialog
 * finishes showing, PuzzleInboxView binds this controller as the collection view's data provider,
 * and the rows are built lazily from FBGiftingModel, merged and sorted newest first. Each row gets
 * its own PuzzleInboxRowController to accept a gift or request. Social or news changes clear the
 * cached rows and reload; a rotation hides the dialog and presents it again on dismiss.
 */
using Facebook.Unity;
using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.GameContext;
using Belsavel.Social;
using Belsavel.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belsavel.Puzzle
{
    public class PuzzleInboxController : ICollectionElementDataProvider<PuzzleInboxRowData>, ICollectionElementCallbackSubscriber, ICollectionViewDataProvider, IViewEventSubscriber, IViewHideBeginSubscriber, IViewShowEndSubscriber, IViewDismissSubscriber
    {
        /// <summary>
        /// Static, so poll throttling is shared by every inbox controller instance. Both timestamps
        /// start at 0, so the first Present after the interval has elapsed in game time can poll.
        /// </summary>
        private static float lastPollNewsTime;
        private static float lastPollGroupDataTime;

        /// <summary>
        /// Set by OnDeviceOrientationChanged while the dialog is up. OnViewDismiss reads it to
        /// present the inbox again in the new orientation, then resets it.
        /// </summary>
        private bool _isRotating = false;
        private Dialog _dialog;
        private PuzzleInboxView _inboxView;

        private List<PuzzleInboxRowData> _data;
        /// <summary>
        /// Lazily built rows. The first read after construction or Clear pulls request entries and
        /// accept-and-resend gift entries from FBGiftingModel and sorts them newest first. Later
        /// reads reuse the cached list until Clear sets it to null, so model changes show only
        /// after a Clear.
        /// </summary>
        private List<PuzzleInboxRowData> _Data
        {
            get
            {
                if (_data == null)
                {
                    _data = PuzzleInboxRowData.ListFromRequestsAndGifts(FBGiftingModel.Instance.RequestEntries(), FBGiftingModel.Instance.AcceptAndResendGiftEntries(), true);
                }
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        /// <summary>
        /// Caps the rows given to the collection view. A value of 0 shows no rows even while
        /// HasData reports data.
        /// </summary>
        public int maxRowsToDisplay;
        /// <summary>
        /// In seconds of Time.time. A value of 0 turns off the news poll in Present.
        /// </summary>
        public int newsRefreshInterval;
        /// <summary>
        /// In seconds of Time.time. A value of 0 turns off the group data request in Present.
        /// </summary>
        public int groupDataRefreshInterval;
        public Action showSendLivesAction;
        public Action showAskForLivesAction;
        public Action showInviteFriendAction;
        public Action<int, int> receivedGiftAction;
        public bool shouldShowInviteButton;
        public IPuzzleSocialGiftManager giftManager;

        public Vector2 cellSize;
        
        /// <summary>
        /// Each poll needs two stale timestamps. Example with interval 60: News was last updated at
        /// 100, the last poll was at 150, and Time.time is 200. The first test passes because 200 -
        /// 100 &gt; 60, but the second fails because 200 - 150 = 50, so no poll is made. The view
        /// is pushed either way, so presentation never waits on a poll.
        /// </summary>
        public static void Present(PuzzleInboxController controller, ViewPresentation presentationType)
        {
            // Refresh inbox if enough time has elapsed since last refresh from the context
            if( controller.newsRefreshInterval != 0 && Time.time - News.Instance.lastUpdatedTime > controller.newsRefreshInterval )
            {
                // Deliberately time from the last interval polling refresh and not last update time that includes HSR and job update
                // Adding additional check to limit to pal polling if old data and last time poll were exceeded.
                if( Time.time - lastPollNewsTime > controller.newsRefreshInterval )
                {
                    FBGiftingModel.Instance.PollNewsMessage();
                    lastPollNewsTime = Time.time;
                }
            }

            // Refresh group data if enough time has elapsed since last refresh from the context
            if( controller.groupDataRefreshInterval != 0 && Time.time - FacebookFriendsPlayingGame.Instance.lastUpdatedTime > controller.groupDataRefreshInterval )
            {
                // Deliberately time from the last interval polling refresh and not last update time that includes HSR and job update
                // Adding additional check to limit to pal polling if old data and last time poll were exceeded.
                if( Time.time - lastPollGroupDataTime > controller.groupDataRefreshInterval )
                {
                    // The group data request is signed with the current Facebook access token
                    // string. With no token, or an empty one, nothing is sent and
                    // lastPollGroupDataTime stays unchanged, so the next Present tries again.
                    string userSignature = AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.TokenString : null;
                    if( !string.IsNullOrEmpty( userSignature ) )
                    {
                        GetGroupDataMessage message = new GetGroupDataMessage( userSignature );
                        StormAPI.Instance.PerformRequest( message );
                        lastPollGroupDataTime = Time.time;
                    }
                }
            }

            // The presentation manager calls ShowView when this entry comes up. OnViewDismiss
            // removes the same delegate again.
            ViewPresentationManager.Instance.Push(controller.ShowView, presentationType, 0);
        }

        /// <summary>
        /// Picks the prefab by the current orientation and creates the dialog through the main view
        /// manager. Everything below runs in the creation callback. _inboxView is looked up on the
        /// new dialog, because the size getters and OnViewShowEnd depend on it.
        /// </summary>
        private void ShowView()
        {
            string layoutType = DeviceUtils.IsGamePortraitOrientation() ? "InboxDialog" : "InboxDialogLandscape";
            ViewManagerExtensions.Create<Dialog>(ViewManagerRegistry.MainViewManager, layoutType, (dialog) =>
            {
                dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                _inboxView = dialog.gameObject.GetComponent<PuzzleInboxView>();
                dialog.Show();
                // Routes the show-end, hide-begin and dismiss callbacks below to this controller.
                dialog.SubscribeToViewEvents(this);
                AddListeners();
                // _dialog is set at the end of the callback. OnDeviceOrientationChanged and
                // OnViewDismiss both read it.
                _dialog = dialog;
            });
        }

        /// <summary>
        /// Reading _Data here can trigger the lazy build. Example: 12 built rows with
        /// maxRowsToDisplay 10 gives 10 elements; 3 rows gives 3.
        /// </summary>
        public int GetElementsCount()
        {
            return Math.Min(_Data.Count, maxRowsToDisplay);
        }

        /// <summary>
        /// The row prefab follows the orientation when each row is requested, so it matches the
        /// dialog prefab that ShowView picked.
        /// </summary>
        public string GetElementName(int index)
        {
            return DeviceUtils.IsGamePortraitOrientation() ? "InboxRow" : "InboxRowLandscape";
        }

        public String GetStandinName(int index)
        {
            return "----------";
        }

        /// <summary>
        /// The size and minimum size both come from the view's grid cell size, and the flexible
        /// sizes are 0, so every row has the same fixed size.
        /// </summary>
        public Size GetElementSize(int index)
        {
            return new Size(_inboxView.Layout.cellSize.x, _inboxView.Layout.cellSize.y);
        }

        public Size GetElementMinSize(int index)
        {
            return new Size(_inboxView.Layout.cellSize.x, _inboxView.Layout.cellSize.y);
        }

        public int GetElementFlexibleWidth(int index)
        {
            return 0;
        }

        public int GetElementFlexibleHeight(int index)
        {
            return 0;
        }

        /// <summary>
        /// A new row controller is built each time a row is set up. It gets the sender details plus
        /// the shared gift manager and gift callback. Elements that are not inbox rows, and indices
        /// past the data, are left as they are.
        /// </summary>
        public void OnSetupElement(ICollectionViewElement element)
        {
            PuzzleInboxRowView view = element as PuzzleInboxRowView;
            if (view == null)
            {
                return;
            }

            PuzzleInboxRowController controller = new PuzzleInboxRowController();
            PuzzleInboxRowData data = GetElementData(view.Index);
            if (data == null)
            {
                return;
            }

            controller.isRequest = data.isRequest;
            controller.senderName = data.Name;
            controller.fbuid = data.Fbuid;
            controller.giftManager = giftManager;
            controller.receivedGiftAction = receivedGiftAction;

            // Only one id is filled, matching isRequest. The row view uses the same flag to show
            // the matching button, so each button finds its id set.
            if (data.isRequest)
            {
                controller.requestId = data.requestMessage.requestId;
            }
            else
            {
                controller.giftId = data.giftMessage.giftId;
            }

            view.Configure(controller);
        }

        public void OnCleanupElement(ICollectionViewElement element)
        {

        }

        /// <summary>
        /// Returns null rather than throwing when the index is at or past the end. OnSetupElement
        /// relies on this and skips such rows.
        /// </summary>
        public PuzzleInboxRowData GetElementData(int index)
        {
            if (index < _Data.Count)
            {
                return _Data[index];
            }
            return null;
        }

        private void AddListeners()
        {
            DeviceOrientationEventManager.Instance.DeviceOrientationChanged += OnDeviceOrientationChanged;
        }

        private void RemoveListeners()
        {
            DeviceOrientationEventManager.Instance.DeviceOrientationChanged -= OnDeviceOrientationChanged;
        }

        /// <summary>
        /// The layout is not rebuilt in place. The dialog gets DialogHideWithoutAnimation and the
        /// rotation is flagged, so the dismiss that follows presents a new dialog for the new
        /// orientation.
        /// </summary>
        private void OnDeviceOrientationChanged()
        {
            _dialog.GetOrAddComponent<DialogHideWithoutAnimation>();
            _isRotating = true;
        }

        /// <summary>
        /// The view is configured only once the dialog has finished showing. That is when it
        /// subscribes to change events and fills the collection.
        /// </summary>
        public void OnViewShowEnd(GameObject view)
        {
            if (_inboxView != null)
            {
                _inboxView.Configure(this);
            }
        }

        /// <summary>
        /// Stops listening for orientation changes once hiding begins, so a rotation during the
        /// hide does not set _isRotating.
        /// </summary>
        public void OnViewHideBegin(GameObject view)
        {
            RemoveListeners();
        }

        /// <summary>
        /// Drops the queued ShowView entry and detaches from view events. If the dismiss came from
        /// a rotation, Present runs again with Immediate, so ShowView picks the prefab for the new
        /// orientation and the poll checks run again.
        /// </summary>
        public void OnViewDismiss(GameObject view)
        {
            if (ViewPresentationManager.Instance != null)
            {
                ViewPresentationManager.Instance.Remove(ShowView);
            }
            _dialog.UnsubscribeToViewEvents(this);
            if (_isRotating)
            {
                Present(this, ViewPresentation.Immediate);
                _isRotating = false;
            }
        }

        public void ShowSendLives()
        {
            if (showSendLivesAction != null)
            {
                showSendLivesAction();
            }
        }

        public void ShowAskForLives()
        {
            if (showAskForLivesAction != null)
            {
                showAskForLivesAction();
            }
        }

        public void ShowInviteFriends()
        {
            if (showInviteFriendAction != null)
            {
                showInviteFriendAction();
            }
        }

        /// <summary>
        /// Drops the cached rows; the next _Data read rebuilds them from the gifting model.
        /// PuzzleInboxView calls this on social and news changes.
        /// </summary>
        public void Clear()
        {
            _data = null;
        }

        /// <summary>
        /// Reads _Data, so it can trigger the lazy build. It ignores maxRowsToDisplay.
        /// </summary>
        public bool HasData()
        {
            return !_Data.IsEmpty<PuzzleInboxRowData>();
        }
    }

    /// <summary>
    /// Per-row action holder filled by PuzzleInboxController.OnSetupElement. The text and
    /// dialog-title fields are passed straight to FBGiftingModel; OnSetupElement does not fill
    /// them.
    /// </summary>
    public class PuzzleInboxRowController
    {
        public string fbuid;
        public bool isRequest;
        public string senderName;
        public string giftId;
        public string requestId;
        public Action<int, int> receivedGiftAction;

        public string acceptAndResendGiftText;
        public string acceptAndResendGiftDialogTitle;

        public string acceptRequestText;
        public string acceptRequestDialogTitle;
        public IPuzzleSocialGiftManager giftManager;

        /// <summary>
        /// Stops first if energy is at or above the maximum, showing a failure message. Next, a
        /// non-null giftManager can stop the redeem by returning false from HandleGiftRedeemed,
        /// which gets the current Unix time truncated to int. Otherwise the single gift id is
        /// accepted and resent through the model, with receivedGiftAction passed along as the
        /// callback.
        /// </summary>
        public void AcceptAndSend()
        {
            // Check if at max energy first
            Belsavel.Energy.EnergyManager energyManager = Belsavel.Energy.EnergyManager.Instance;
            if (energyManager.Energy() >= energyManager.MaxEnergy())
            {
                // Show error message of already at max energy
                MessageViewController messageController = new MessageViewController(AppStrings.Instance.StringForKey("DIALOG:HEADER_FAILURE"),
                    AppStrings.Instance.StringForKey("INBOX:ALREADY_AT_MAX_ENERGY"),
                    "MessageDialog",
                    null,  // Animation
                    null,  // Background Color
                    null,  // OnLoadAction
                    null,  // OnDismissAction
                    false  // Dismiss notification
                );

                MessageViewController.Present(messageController, ViewPresentation.Immediate);
                return;
            }

            if (giftManager != null && !giftManager.HandleGiftRedeemed((int)TimeUtils.UnixTime))
            {
                return;
            }

            List<string> giftIds = new List<string>();
            giftIds.Add(giftId);

            FBGiftingModel.Instance.AcceptAndResendGifts(giftIds, receivedGiftAction, acceptAndResendGiftText, acceptAndResendGiftDialogTitle, null, null, null);
        }

        /// <summary>
        /// Accepts the single request id through the gifting model. Unlike AcceptAndSend there is
        /// no energy check and no gift manager hook.
        /// </summary>
        public void AcceptRequest()
        {
            List<string> requestIds = new List<string>();
            requestIds.Add(requestId);

            FBGiftingModel.Instance.AcceptRequests(requestIds, acceptRequestText, acceptRequestDialogTitle, null, null, null);
        }
    }

    /// <summary>
    /// One inbox row backed by either a request or a gift. isRequest chooses which message every
    /// accessor below reads, so only that message needs to be set.
    /// </summary>
    public class PuzzleInboxRowData : IComparable<PuzzleInboxRowData>
    {
        public bool isRequest;
        public ReceivedRequestMessage requestMessage;
        public GiftMessage giftMessage;

        public int ReceivedTime
        {
            get
            {
                if (isRequest)
                {
                    return requestMessage.receivedTime;
                }
                else
                {
                    return giftMessage.receivedTime;
                }
            }
        }

        public string Fbuid
        {
            get
            {
                if (isRequest)
                {
                    return requestMessage.senderFbuid;
                }
                else
                {
                    return giftMessage.senderFbuid;
                }
            }
        }

        public string ProfileId
        {
            get
            {
                if (isRequest)
                {
                    return requestMessage.senderProfileId;
                }
                else
                {
                    return giftMessage.senderProfileId;
                }
            }
        }

        /// <summary>
        /// Sorts newest first. A row received at 500 compared with one at 300 returns -1, so
        /// List.Sort puts it first. Equal times return 0, and List.Sort is not stable, so such rows
        /// can end up in either order.
        /// </summary>
        public int CompareTo(PuzzleInboxRowData obj)
        {
            if (ReceivedTime > obj.ReceivedTime)
            {
                return -1;
            }
            else if (ReceivedTime < obj.ReceivedTime)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        private string _name;
        /// <summary>
        /// Finds the sender name through a chain of fallbacks. It tries the message's own name
        /// first; for gifts that is the Facebook name, then the plain name. Then it looks for a
        /// friend playing the game by Fbuid, then by profile id. Only a non-empty result is cached;
        /// an empty one repeats the whole lookup on every read.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    if (isRequest)
                    {
                        _name = requestMessage.senderName;
                    }
                    else
                    {
                        _name = giftMessage.senderFBName;
                        if (string.IsNullOrEmpty(_name))
                        {
                            _name = giftMessage.senderName;
                        }
                    }

                    if (string.IsNullOrEmpty(_name))
                    {
                        FacebookFriendPlayingGameMessage friend = FacebookFriendsPlayingGame.Instance.FriendForFbuid(Fbuid);
                        if (friend != null)
                        {
                            _name = friend.fbName;
                        }
                    }
                    if (string.IsNullOrEmpty(_name))
                    {
                        FacebookFriendPlayingGameMessage friend = FacebookFriendsPlayingGame.Instance.FriendForProfileId(ProfileId);
                        if (friend != null)
                        {
                            _name = friend.fbName;
                        }
                    }
                }
                return _name;
            }
        }

        /// <summary>
        /// Requests are added before gifts, and rows whose name cannot be found are dropped. With
        /// sort true the combined list is ordered newest first across both kinds. With false, all
        /// requests come before all gifts, each in input order.
        /// </summary>
        public static List<PuzzleInboxRowData> ListFromRequestsAndGifts(List<ReceivedRequestMessage> requests,
                                                                    List<GiftMessage> gifts,
                                                                    bool sort)
        {
            List<PuzzleInboxRowData> inboxRowDataList = new List<PuzzleInboxRowData>();

            foreach (ReceivedRequestMessage request in requests)
            {
                PuzzleInboxRowData rowData = new PuzzleInboxRowData();
                rowData.isRequest = true;
                rowData.requestMessage = request;

                /*
                 * We don't have the names of the sender if they were not in the friends playing the game.
                 * We drop the message in those cases.
                 */
                if (string.IsNullOrEmpty(rowData.Name))
                {
                    continue;
                }

                inboxRowDataList.Add(rowData);
            }

            foreach (GiftMessage gift in gifts)
            {
                PuzzleInboxRowData rowData = new PuzzleInboxRowData();
                rowData.isRequest = false;
                rowData.giftMessage = gift;

                /*
                 * We don't have the names of the sender if they were not in the friends playing the game.
                 * We drop the message in those cases.
                 */
                if (string.IsNullOrEmpty(rowData.Name))
                {
                    continue;
                }

                inboxRowDataList.Add(rowData);
            }

            if (sort)
            {
                inboxRowDataList.Sort();
            }

            return inboxRowDataList;
        }
    }

    /// <summary>
    /// Row view for one inbox entry. Configure starts the profile picture download, fills the text
    /// for the row's kind and shows exactly one of the two buttons.
    /// </summary>
    public class PuzzleInboxRowView : MonoBehaviour, IConfigurable<PuzzleInboxRowController>, ICollectionViewElement
    {
        [SerializeField] private Image _image;
        [SerializeField] private FontController _text;
        [SerializeField] private Button _acceptAndSendButton;
        [SerializeField] private Button _acceptRequestButton;

        private PuzzleInboxRowController _controller;

        public int Index
        {
            get;
            set;
        }

        public void Configure(PuzzleInboxRowController controller)
        {
            _controller = controller;

            StartCoroutine(FacebookHelper.Instance.DownloadProfileImageForFbuid(_controller.fbuid, "large", _image, null));

            if (_controller.isRequest)
            {
                // The sender name is put into the localized format string for the row's kind; the
                // request text goes with the accept-request button.
                _text.text = String.Format(AppStrings.Instance.StringForKey("INBOX:FRIEND_NEEDS_HELP"), _controller.senderName);
                _acceptRequestButton.gameObject.SetActive(true);
                _acceptAndSendButton.gameObject.SetActive(false);
            }
            else
            {
                _text.text = String.Format(AppStrings.Instance.StringForKey("INBOX:FRIEND_SENT_YOU_LIFE"), _controller.senderName);
                _acceptRequestButton.gameObject.SetActive(false);
                _acceptAndSendButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Both tap handlers call _controller, so they depend on Configure having run for this row.
        /// </summary>
        public void OnAcceptAndSendButtonTapped()
        {
            _controller.AcceptAndSend();
        }

        public void OnAcceptRequestButtonTapped()
        {
            _controller.AcceptRequest();
        }
    }

    /// <summary>
    /// The inbox view binds the controller as the collection view's callback subscriber and data
    /// provider. It listens for social and game context changes until it is destroyed and switches
    /// between the data and no-data panels.
    /// </summary>
    public class PuzzleInboxView : MonoBehaviour, IConfigurable<PuzzleInboxController>
    {
        [SerializeField] private GameObject _dataView;
        [SerializeField] private GameObject _noDataView;
        [SerializeField] private Button _inviteButton;
        [SerializeField] private CollectionView _collectionView;
        [SerializeField] private GridLayoutGroup _layout;

        public GridLayoutGroup Layout
        {
            get { return _layout; }
        }

        private PuzzleInboxController _controller;

        void OnDestroy()
        {
            FBGiftingModel.SocialChanged -= OnSocialChanged;
            GameContextController.OnGameContextUpdated -= HandleGameContextUpdated;
        }

        public void Configure(PuzzleInboxController controller)
        {
            _controller = controller;
            _collectionView.ElementCallbackSubscriber = _controller;
            _collectionView.DataProvider = _controller;
            FBGiftingModel.SocialChanged += OnSocialChanged;
            GameContextController.OnGameContextUpdated += HandleGameContextUpdated;

            UpdateDataViews();

            // The invite button is optional in the prefab; when it is present, the controller's
            // shouldShowInviteButton sets whether it is visible.
            if (_inviteButton != null)
            {
                _inviteButton.gameObject.SetActive(_controller.shouldShowInviteButton);
            }
        }

        public void OnAskForLivesButtonTapped()
        {
            _controller.ShowAskForLives();
        }

        public void OnSendLivesButtonTapped()
        {
            _controller.ShowSendLives();
        }

        public void OnInviteFriendButtonTapped()
        {
            _controller.ShowInviteFriends();
        }

        /// <summary>
        /// Clearing before the reload makes the collection rebuild rows from fresh model data.
        /// UpdateDataViews reloads a second time when there is data.
        /// </summary>
        void OnSocialChanged()
        {
            _controller.Clear();
            _collectionView.ReloadData();
            UpdateDataViews();
        }

        /// <summary>
        /// HasData can rebuild the rows. When any rows exist, the data panel is shown and reloaded;
        /// with none, only the no-data panel is visible.
        /// </summary>
        private void UpdateDataViews()
        {
            if (_controller.HasData())
            {
                _dataView.SetActive(true);
                _noDataView.SetActive(false);
                _collectionView.ReloadData();
            }
            else
            {
                _dataView.SetActive(false);
                _noDataView.SetActive(true);
            }
        }

        /// <summary>
        /// Only game context updates that carry a "News" key refresh the inbox; other keys are
        /// ignored.
        /// </summary>
        void HandleGameContextUpdated(Dictionary<string, object> keys)
        {
            if (keys.ContainsKey("News"))
            {
                OnSocialChanged();
            }
        }
    }
}
