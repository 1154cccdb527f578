/*
 * Fills a mandatory notice dialog from its config and forwards the URL button to the controller.
 * Title and text come from the message's shared notice and are blanked when there is none. The URL
 * button shows only for a non-empty URL. Every serialized field is null-checked, so a prefab may
 * leave any of them unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;

namespace Belsavel.DisplayNotice.UI
{
    public class MandatoryNoticeView : MonoBehaviour, IConfigurable<MandatoryNoticeViewConfig>
    {
        [SerializeField]
        private Text _titleText;

        [SerializeField]
        private Text _messageText;

        [SerializeField]
        private Button _urlButton;

        private MandatoryNoticeViewController _controller;

        public void Configure(MandatoryNoticeViewConfig config)
        {
            _controller = config.controller;

            DisplayNoticeMessage notice = config.message != null ? config.message.DisplayNotice : null;
            if (_titleText != null)
            {
                _titleText.text = notice != null ? notice.title : string.Empty;
            }
            if (_messageText != null)
            {
                _messageText.text = notice != null ? notice.text : string.Empty;
            }
            if (_urlButton != null)
            {
                _urlButton.gameObject.SetActive(config.message != null && !string.IsNullOrEmpty(config.message.url));
            }
        }

        public void OnUrlButtonPressed()
        {
            if (_controller != null)
            {
                _controller.OpenNoticeUrl();
            }
        }
    }
}
