/*
 * Lets a change event queue itself on the ChangeEventController singleton by calling QueueEvent on
 * it.
 */
using Belsavel.Core.ChangeEvents;

namespace Belsavel.Core
{
    public static class ChangeEventExtensions
    {
        public static void QueueEvent(this IChangeEvent changeEvent)
        {
            ChangeEventController.Instance.AddChangeEvent(changeEvent);
        }
    }
}
