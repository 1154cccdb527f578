/*
 * A notice's shared text plus the controller class that presents it.
 */
namespace Belsavel.DisplayNotice
{
    public interface INoticeMessage
    {
        DisplayNoticeMessage DisplayNotice { get; }

        string ControllerNamespaceAndClassName { get; }
    }
}
