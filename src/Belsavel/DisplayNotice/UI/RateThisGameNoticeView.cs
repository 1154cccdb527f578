/*
 * Fills a rate-this-game dialog's title and text from its config, blanking both when there is no
 * message, and sends the rate button to the controller's RateThisGame. Unassigned text fields are
 * skipped, and the button does nothing until Configure sets a controller.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;

namespace Belsavel.DisplayNotice.UI
{
    public class RateThisGameNoticeView : MonoBehaviour, IConfigurable<RateThisGameNoticeViewConfig>
    {
        [SerializeField]
        private Text _titleText;

        [SerializeField]
        private Text _messageText;

        private RateThisGameNoticeViewController _controller;

        public void Configure(RateThisGameNoticeViewConfig config)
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
        }

        public void OnRateButtonPressed()
        {
            if (_controller != null)
            {
                _controller.RateThisGame();
            }
        }
    }
}
