/*
 * Event marking that a craft started for a given item. It is identified by "StartCraftWithItemId"
 * and carries that item id.
 */
namespace Belsavel.Events
{
    public class StartCraftWithItemIdEvent : IItemMatchable, IEvent
    {
        public int ItemId { get; set; }

        private static StartCraftWithItemIdEvent _sharedEvent;
        public StartCraftWithItemIdEvent()
        {
        }
        public StartCraftWithItemIdEvent(int itemId)
        {
            ItemId = itemId;
        }

        private static object _lock = new object();

        /// <summary>
        /// Double-checked locking creates one shared instance on the first call. Every caller gets
        /// that same object, so an ItemId set by one caller is seen by the next.
        /// </summary>
        public static StartCraftWithItemIdEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new StartCraftWithItemIdEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "StartCraftWithItemId";
        }
    }
}
