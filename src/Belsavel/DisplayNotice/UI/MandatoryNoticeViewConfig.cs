/*
 * Values handed to MandatoryNoticeView.Configure: its controller and notice.
 */
namespace Belsavel.DisplayNotice.UI
{
    public class MandatoryNoticeViewConfig
    {
        public MandatoryNoticeViewController controller;
        public MandatoryNoticeMessage message;
    }
}
