/*
 * Shows the personalized Facebook dialog in one of two states: a before-connect panel asking the
 * player to connect, with an optional login reward, and an after-connect panel offering to send
 * the inviter a gift. Configure resets the dialog to the before state, writes the inviter's name
 * and starts downloading their profile picture. A server login success event then either switches
 * to the after state or hides the dialog. The button handlers forward to
 * FBPersonalizedDialogController, which must be passed in through Configure first.
 */
using Belsavel.UI;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Social;
using Belsavel.Game;
using Belsavel.Core.AppConstants;

namespace Belsavel.Game
{
    public class FBPersonalizedDialogView : MonoBehaviour, IConfigurable<FBPersonalizedDialogController>
    {
        [SerializeField] private Dialog _dialog;
        [SerializeField] private GameObject _beforeConnectView;
        [SerializeField] private FontController _beforeConnectText;
        [SerializeField] private GameObject _beforeConnectRewardView;
        [SerializeField] private FontController _beforeConnectRewardText;
        [SerializeField] private GameObject _afterConnectView;
        [SerializeField] private FontController _afterConnectText;
        [SerializeField] private Image _friendImage;
        private FBPersonalizedDialogController _controller;

        public FBPersonalizedDialogView()
        {}
        
        public void Configure(FBPersonalizedDialogController controller)
        {
            _controller = controller;
            // Configure always starts in the before-connect state, whichever panel the prefab had
            // active.
            _afterConnectView.SetActive(false);
            _beforeConnectView.SetActive(true);
            // The localized string is a format with the inviter's name as its {0} placeholder.
            _beforeConnectText.text = string.Format(Singleton<AppStrings>.Instance.StringForKey("FB_CONNECT:PERSONALIZED_CONNECT"), _controller.appInviterName);

            string profilePictureUrl = Singleton<FacebookHelper>.Instance.GraphProfilePictureUrlForFbuid(_controller.appInviterFbuid, "large");
            // The coroutine belongs to this component, so Unity stops it if the dialog's
            // GameObject is deactivated or destroyed before the picture arrives.
            StartCoroutine(Singleton<FacebookHelper>.Instance.DownloadProfileImage(profilePictureUrl, _friendImage, "container_leaderboard_friend_fake_1.png"));
            
            // When no incentive is due, the reward panel stays hidden.
            bool awardIncentive = AppFacebookHelper.Instance.ShouldAwardLoginIncentive();
            
            if (awardIncentive)
            {
                _beforeConnectRewardView.SetActive(true);
                // For example, a bonus of 50 is shown as "+50".
                _beforeConnectRewardText.text = "+" + Singleton<AppConstants>.Instance.FacebookInitialLoginBonusFavor();
            }else{
                _beforeConnectRewardView.SetActive(false);
            }
        }
        
        public void OnClosePressed()
        {
            // Closing while the before-connect panel is still active counts as declining to
            // connect; closing from the after-connect panel does not.
            _controller.CloseDialogFromButton(_beforeConnectView.activeInHierarchy);
        }
        
        public void OnFBLoginButtonPressed()
        {
            _controller.FBLogin();
        }
        
        public void OnSendGiftPressed()
        {
            _controller.SendGift();
        }
        
        public void AddListeners()
        {
            // This is a static event, so the subscription outlives the dialog until
            // RemoveListeners runs, which the controller does on dismiss.
            FBLoginLinker.OnServerFBLoginSuccess += Storm8FBLoginSuccess;
        }
        
        public void RemoveListeners()
        {
            FBLoginLinker.OnServerFBLoginSuccess -= Storm8FBLoginSuccess;
        }
        
        /// <summary>
        /// After a successful login, a gift is offered only if the inviter is found among friends
        /// playing the game; otherwise there is no one to gift and the dialog is hidden.
        /// </summary>
        private void Storm8FBLoginSuccess(string[] _appRequestIds)
        {
            _beforeConnectView.SetActive(false);
            
            FacebookFriendPlayingGameMessage friend = Singleton<FacebookFriendsPlayingGame>.Instance.FriendForFbuid(_controller.appInviterFbuid);
            
            if(friend == null)
            {
                 _dialog.Hide();
            }else
            {
                _afterConnectView.SetActive(true);
                // Uses the same {0} inviter-name format as the before-connect text, with a
                // different localized key.
                _afterConnectText.text = string.Format(Singleton<AppStrings>.Instance.StringForKey("FB_CONNECT:PERSONALIZED_SEND_GIFT"), _controller.appInviterName);
            }
        }
    }
}
