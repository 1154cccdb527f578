/*
 * Switches the leaderboard panel between the ranked list, a Facebook connect prompt with an
 * optional reward, and an invite prompt. Configure binds the collection view to the controller as
 * its data provider and callback target, subscribes to server Facebook login and game context
 * updates, and lays out the views. OnDestroy removes both subscriptions. Each event recomputes the
 * views through SetupFBViews, and a context update that touches the Leaderboard key also
 * reinitializes the controller first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Belsavel.Social;
using Belsavel.Core;
using Belsavel.Core.GameContext;

namespace Belsavel.Levels
{
    public class LevelsLeaderboardView : MonoBehaviour, Belsavel.Core.IConfigurable<LevelsLeaderboardController>
    {
        [SerializeField]
        private GameObject _leaderboardView;

        [SerializeField]
        private GameObject _fbConnectView;

        [SerializeField]
        private GameObject _fbInviteView;

        [SerializeField]
        private GameObject _fbRewardView;

        [SerializeField]
        private Belsavel.UI.FontController _fbRewardText;

        [SerializeField]
        private Belsavel.UI.CollectionView _collectionView;

        [SerializeField]
        private GridLayoutGroup _layout;

        public GridLayoutGroup Layout { get { return _layout; } }

        private LevelsLeaderboardController _controller;

        public void Configure(LevelsLeaderboardController controller)
        {
            _controller = controller;

            if (_collectionView != null)
            {
                _collectionView.ElementCallbackSubscriber = _controller;
                _collectionView.DataProvider = _controller;
            }

            // Each Configure call adds these subscriptions, and OnDestroy removes them once.
            FBLoginLinker.OnServerFBLoginSuccess += HandleOnStorm8FBLoginSuccess;
            GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;

            SetupFBViews();
        }

        void OnDestroy()
        {
            FBLoginLinker.OnServerFBLoginSuccess -= HandleOnStorm8FBLoginSuccess;
            GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
        }

        private void HandleOnStorm8FBLoginSuccess(string[] appRequestIds)
        {
            SetupFBViews();
        }

        private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
        {
            // Other context updates are ignored. For leaderboard changes, the controller is
            // rebuilt before the views and list refresh, so they read the new data.
            if (updatedKeys.ContainsKey("Leaderboard"))
            {
                _controller.Initialize();
                SetupFBViews();
                if (_collectionView != null)
                {
                    _collectionView.ReloadData();
                }
            }
        }

        /// <summary>
        /// With Facebook connected or fake scores available, the list shows when it has elements;
        /// when it has none, the invite prompt shows if connected. When connected, the connect and
        /// reward views are always hidden. Without either condition, the connect prompt shows, and
        /// the reward view with the text "+N" appears only when the controller allows it. Example:
        /// not connected with two fake scores: the list shows, and the connect and reward views are
        /// left unchanged.
        /// </summary>
        private void SetupFBViews()
        {
            if (FacebookHelper.Instance.IsConnected || _controller.fakeScores.Count > 0)
            {
                if (FacebookHelper.Instance.IsConnected)
                {
                    if (_fbConnectView != null)
                    {
                        _fbConnectView.SetActive(false);
                    }

                    if (_fbRewardView != null)
                    {
                        _fbRewardView.SetActive(false);
                    }
                }

                // Counts through the same data provider interface the collection view reads.
                int elementsCount = ((Belsavel.UI.ICollectionViewDataProvider)_controller).GetElementsCount();

                if (elementsCount > 0)
                {
                    if (_leaderboardView != null)
                    {
                        _leaderboardView.SetActive(true);
                    }

                    // Skips the reload when no collection view or no data provider was bound.
                    if (_collectionView != null && _collectionView.DataProvider != null)
                    {
                        _collectionView.ReloadData();
                    }

                    if (FacebookHelper.Instance.IsConnected && _fbInviteView != null)
                    {
                        _fbInviteView.SetActive(false);
                    }
                }
                else
                {
                    if (_leaderboardView != null)
                    {
                        _leaderboardView.SetActive(false);
                    }

                    if (FacebookHelper.Instance.IsConnected && _fbInviteView != null)
                    {
                        _fbInviteView.SetActive(true);
                    }
                }
            }
            else
            {
                if (_leaderboardView != null)
                {
                    _leaderboardView.SetActive(false);
                }

                if (_fbConnectView != null)
                {
                    _fbConnectView.SetActive(true);
                }

                if (_fbInviteView != null)
                {
                    _fbInviteView.SetActive(false);
                }

                if (_controller.showFBRewardView)
                {
                    if (_fbRewardView != null)
                    {
                        _fbRewardView.SetActive(true);
                    }

                    if (_fbRewardText != null)
                    {
                        // Example: fbReward 50 shows "+50".
                        _fbRewardText.text = string.Format("+{0}", _controller.fbReward);
                    }
                }
                else
                {
                    if (_fbRewardView != null)
                    {
                        _fbRewardView.SetActive(false);
                    }
                }
            }
        }

        public void FBConnectButtonPressed()
        {
            _controller.ConnectToFacebook();
        }

        public void FBInviteButtonPressed()
        {
            _controller.InviteFacebookFriends();
        }
    }
}
