/*
 * Values handed to RateThisGameNoticeView.Configure: its controller and notice.
 */
namespace Belsavel.DisplayNotice.UI
{
    public class RateThisGameNoticeViewConfig
    {
        public RateThisGameNoticeViewController controller;
        public RateThisGameNoticeMessage message;
    }
}
