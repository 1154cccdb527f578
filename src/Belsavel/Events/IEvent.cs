/*
 * An event that names itself with an identifier string.
 */
namespace Belsavel.Events
{
    public interface IEvent
    {
        string GetEventIdentifier();
    }
}
