/*
 * Event marking that a craft started. It is identified by "StartCraft" and carries an item id.
 */
namespace Belsavel.Events
{
    public class StartCraftEvent : IItemMatchable, IEvent
    {
        public int ItemId { get; set; }

        private static StartCraftEvent _sharedEvent;
        public StartCraftEvent()
        {
        }
        public StartCraftEvent(int itemId)
        {
            ItemId = itemId;
        }

        private static object _lock = new object();

        /// <summary>
        /// Double-checked locking creates one shared instance on the first call. Every caller gets
        /// that same object, so an ItemId set by one caller is seen by the next.
        /// </summary>
        public static StartCraftEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new StartCraftEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "StartCraft";
        }
    }
}
