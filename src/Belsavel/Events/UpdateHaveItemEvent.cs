/*
 * Event reporting a change in whether an item is held. It is identified by "UpdateHaveItem" and
 * carries the item id.
 */
namespace Belsavel.Events
{
    public class UpdateHaveItemEvent : IItemMatchable, IEvent
    {
        public int ItemId { get; set; }

        private static UpdateHaveItemEvent _sharedEvent;
        public UpdateHaveItemEvent()
        {
        }
        public UpdateHaveItemEvent(int itemId)
        {
            ItemId = itemId;
        }

        private static object _lock = new object();

        /// <summary>
        /// Double-checked locking creates one shared instance on the first call. Every caller gets
        /// that same object, so an ItemId set by one caller is seen by the next.
        /// </summary>
        public static UpdateHaveItemEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new UpdateHaveItemEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "UpdateHaveItem";
        }
    }
}
