/*
 * Receives events through a single callback.
 */
namespace Belsavel.Events
{
    public interface IEventListener
    {
        void OnEventReceived(IEvent evt);
    }
}
