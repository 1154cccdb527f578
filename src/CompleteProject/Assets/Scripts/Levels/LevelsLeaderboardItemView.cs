/*
 * Displays one leaderboard row from its controller: place, the first word of the name, score, a
 * profile picture and an optional gift button. The picture is downloaded by Facebook id when one
 * is present and otherwise loaded as a named sprite. When a gift button exists, Configure
 * subscribes to social change notifications to refresh the button's visibility, and OnDestroy
 * unsubscribes under the same condition.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;

namespace Belsavel.Levels
{
    public class LevelsLeaderboardItemView : MonoBehaviour, Belsavel.Core.IConfigurable<LevelsLeaderboardItemController>, Belsavel.UI.ICollectionViewElement
    {
        [SerializeField]
        private Image _image;

        [SerializeField]
        private Belsavel.UI.FontController _place;

        [SerializeField]
        private Belsavel.UI.FontController _name;

        [SerializeField]
        private Belsavel.UI.FontController _score;

        [SerializeField]
        private Button _giftButton;

        private LevelsLeaderboardItemController _controller;

        public int Index { get; set; }

        /// <summary>
        /// Also stops any profile image download still running for this row.
        /// </summary>
        void OnDestroy()
        {
            if (_giftButton != null)
            {
                Belsavel.Social.FBGiftingModel.SocialChanged -= OnSocialChanged;
            }

            StopAllCoroutines();
        }

        public void Configure(LevelsLeaderboardItemController controller)
        {
            _controller = controller;

            _place.text = controller.place.ToString();

            if (string.IsNullOrEmpty(controller.name))
            {
                _name.text = string.Empty;
            }
            else
            {
                // Shows only the first space-separated word, so "A B" displays as "A".
                string[] nameStrings = controller.name.Split(' ');
                if (nameStrings.Length > 0)
                {
                    _name.text = nameStrings[0];
                }
                else
                {
                    _name.text = controller.name;
                }
            }

            _score.text = controller.score.ToString();

            if (!string.IsNullOrEmpty(controller.fbuid))
            {
                 // A Facebook id takes priority over imageName; with neither set, the image is
                 // left as it was.
                 StartCoroutine(Belsavel.Social.FacebookHelper.Instance.DownloadProfileImageForFbuid(controller.fbuid, "large", _image, null));
            }
            else if (!string.IsNullOrEmpty(controller.imageName))
            {
                _image.AsyncLoadSprite(controller.imageName);
            }

            if (_giftButton != null)
            {
                _giftButton.gameObject.SetActive(!_controller.CantSendGift());
                Belsavel.Social.FBGiftingModel.SocialChanged += OnSocialChanged;
            }
        }

        /// <summary>
        /// Sends a gift to this row's single Facebook id, using the gift item, message and dialog
        /// title from the controller.
        /// </summary>
        public void SendGift()
        {
            System.Collections.Generic.List<string> fbuids = new System.Collections.Generic.List<string>();
            fbuids.Add(_controller.fbuid);
            Belsavel.Social.FBGiftingModel.Instance.SendGift(fbuids, _controller.giftItemId, _controller.giftMessage, _controller.giftDialogTitle, null, null, null);
        }

        /// <summary>
        /// Reapplies the controller's gift rule whenever social state changes.
        /// </summary>
        private void OnSocialChanged()
        {
            _giftButton.gameObject.SetActive(!_controller.CantSendGift());
        }
    }
}
