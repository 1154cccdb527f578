/*
 * Receives a notice, then presents its view in the requested way.
 */
using Belsavel.UI;

namespace Belsavel.DisplayNotice
{
    public interface INoticeViewController
    {
        void SetNoticeMessage(INoticeMessage inputMessage);

        void Present(ViewPresentation type);
    }
}
