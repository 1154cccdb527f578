/*
 * Holds an item id for an upgrade event, and can hand out one shared instance that is created
 * lazily under a lock.
 */
namespace Belsavel.Events
{
    public class UpgradeItemEvent : IItemMatchable, IEvent
    {
        public int ItemId { get; set; }

        private static UpgradeItemEvent _sharedEvent;
        public UpgradeItemEvent()
        {
        }
        public UpgradeItemEvent(int itemId)
        {
            ItemId = itemId;
        }

        private static object _lock = new object();

        /// <summary>
        /// The null check runs a second time inside the lock, so two threads racing on the first
        /// call still create only one object. The shared event starts with ItemId 0, and every
        /// caller gets the same object, so an ItemId set on it is seen by all of them.
        /// </summary>
        public static UpgradeItemEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new UpgradeItemEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "UpgradeItem";
        }
    }
}
