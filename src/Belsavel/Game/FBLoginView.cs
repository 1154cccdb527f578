/*
 * View for the Facebook login dialog. It shows the reward from its controller and forwards its two
 * buttons to that controller.
 */
using Belsavel.Core;
using Belsavel.UI;
using UnityEngine;

namespace Belsavel.Game
{
    public class FBLoginView : MonoBehaviour, IConfigurable<FBLoginViewController>
    {
        [SerializeField] private GameObject _rewardView;
        [SerializeField] private FontController _rewardText;

        private FBLoginViewController _controller;

        /// <summary>
        /// Configure has to run before either button handler, or they call into a null controller.
        /// Unassigned serialized fields are skipped.
        /// </summary>
        public void Configure(FBLoginViewController controller)
        {
            _controller = controller;

            if (_rewardView != null)
            {
                _rewardView.SetActive(_controller.showRewards);
            }

            if (_rewardText != null)
            {
                // For example, a rewardAmount of 50 displays as "+50".
                _rewardText.text = "+" + _controller.rewardAmount;
            }
        }

        public void OnFBLoginButtonPressed()
        {
            _controller.FBLogin();
        }

        public void OnClosePressed()
        {
            _controller.CloseDialogFromButton();
        }
    }
}
