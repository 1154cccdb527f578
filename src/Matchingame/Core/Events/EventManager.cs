/*
 * Routes game events through Messenger by string identifier. EventManager attaches or detaches a
 * listener's OnEventReceived under an event's GetEventIdentifier() value, and it broadcasts an
 * event instance to every listener registered under that identifier. The event classes that follow
 * are payload carriers. Each has a fixed identifier, a parameterless constructor, a constructor
 * that fills its payload, and a lazily created shared instance. Item-related events expose ItemId
 * through IItemMatchable, while quest-style events hold KeyValueMatchable pairs exposed through
 * IKeyValueMatchableHolder. Two event types that returned the same identifier string would reach
 * the same listeners.
 */
using System;
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.Events
{
    public class EventManager
    {
        /// <summary>
        /// Only the identifier of eventType is read, so any instance of the class works, such as
        /// the one from GetSharedEvent(); the listener then gets every event broadcast under that
        /// identifier.
        /// </summary>
        public static void AttachListenerToEvent(IEvent eventType, IEventListener listener)
        {
            Messenger.AddListener<IEvent>(eventType.GetEventIdentifier(), listener.OnEventReceived);
        }
        
        /// <summary>
        /// Removal matches both the identifier and the delegate for this listener object's
        /// OnEventReceived, so the same listener instance that was attached must be passed; a
        /// different instance of the same listener class does not detach it.
        /// </summary>
        public static void DetachListenerForEvent(IEvent eventType, IEventListener listener)
        {
            Messenger.RemoveListener<IEvent>(eventType.GetEventIdentifier(), listener.OnEventReceived);
        }
        
        public static void BroadcastEvent(IEvent eventSent)
        {
            // The event object itself is the broadcast argument, so listeners read the payload
            // from it.
            Messenger.Broadcast<IEvent>( eventSent.GetEventIdentifier(), eventSent );
        }
    }

    /// <summary>
    /// Carries a population change in Delta; the shared instance has Delta 0.
    /// </summary>
    internal class ChangePopulationEvent : IEvent
    {
        public int Delta { get; set; }

        /// <summary>
        /// One object per class for the whole process; because Delta has a public setter, a value
        /// written to it is seen by every holder of the shared instance.
        /// </summary>
        private static ChangePopulationEvent _sharedEvent;
        public ChangePopulationEvent()
        {
        }
        public ChangePopulationEvent(int delta_)
        {
            Delta = delta_;
        }

        private static object _lock = new object();

        /// <summary>
        /// Double-checked creation: the outer null test skips the lock once the instance exists,
        /// and the inner test stops two threads that both passed the outer test from each creating
        /// one.
        /// </summary>
        public static ChangePopulationEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new ChangePopulationEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "PopulationChanged";
        }
    }

    internal class CompleteOrderEvent : IEvent
    {
        public float OrdersComplete { get; set; }
        
        private static CompleteOrderEvent _sharedEvent;
        public CompleteOrderEvent()
        {
        }
        public CompleteOrderEvent(float delta)
        {
            OrdersComplete = delta;
        }

        private static object _lock = new object();

        public static CompleteOrderEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        // Unlike the other shared events here, this one starts with OrdersComplete
                        // set to 1 rather than the default 0.
                        _sharedEvent = new CompleteOrderEvent(1);
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "CompleteOrder";
        }
    }

    internal class EarnCoinsEvent : IEvent
    {
        /// <summary>
        /// A public field rather than a property, so it can be changed on the shared instance by
        /// any code holding it.
        /// </summary>
        public float CoinsEarned;
        private static EarnCoinsEvent _sharedEvent;
        public EarnCoinsEvent()
        {
        }
        public EarnCoinsEvent(float delta)
        {
            CoinsEarned = delta;
        }

        private static object _lock = new object();

        public static EarnCoinsEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new EarnCoinsEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "EarnCoins";
        }
    }

    /// <summary>
    /// ItemId is read-only and set only by the public constructor; the private parameterless one
    /// lets GetSharedEvent build an instance whose ItemId stays 0, so outside code either gets that
    /// empty instance or must pass an item id.
    /// </summary>
    public class EnterWallEditModeEvent : IEvent
    {
        private int _itemId;

        private static EnterWallEditModeEvent _sharedEvent;
        
        private EnterWallEditModeEvent()
        {
        }
        
        public EnterWallEditModeEvent(int itemId)
        {
            _itemId = itemId;
        }

        private static object _lock = new object();

        public static EnterWallEditModeEvent GetSharedEvent()
        {
            if (_sharedEvent == null)
            {
                lock (_lock)
                {
                    if (_sharedEvent == null)
                    {
                        _sharedEvent = new EnterWallEditModeEvent();
                    }
                }
            }
            return _sharedEvent;
        }


        public int ItemId
        {
            get { return _itemId; }
        }

        public string GetEventIdentifier()
        {
            return "EnterWallEditMode";
        }
    }

    /// <summary>
    /// ExpandBlockEvent and ExpandHaveEvent both carry an expansion id in ItemId for
    /// IItemMatchable, but their separate identifiers keep their listeners apart.
    /// </summary>
    internal class ExpandBlockEvent : IItemMatchable, IEvent
    {
        public int ItemId { get; set; }
        
        private static ExpandBlockEvent _sharedEvent;
        public ExpandBlockEvent()
        {
        }
        public ExpandBlockEvent(int expansionId)
        {
            ItemId = expansionId;
        }

        private static object _lock = new object();

        public static ExpandBlockEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new ExpandBlockEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "ExpandBlock";
        }
    }

    internal class ExpandHaveEvent : IItemMatchable, IEvent
    {
        public int ItemId { get; set; }
        
        private static ExpandHaveEvent _sharedEvent;
        public ExpandHaveEvent()
        {
        }
        public ExpandHaveEvent(int expansionId)
        {
            ItemId = expansionId;
        }

        private static object _lock = new object();

        public static ExpandHaveEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new ExpandHaveEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "ExpandHave";
        }
    }

    public class GainItemEvent : IItemMatchable, IEvent
    {
        public int ItemId { get; set; }
        public int Quantity { get; set; }
        
        private static GainItemEvent _sharedEvent;
        public GainItemEvent()
        {
        }
        /// <summary>
        /// Quantity defaults to 1 when only the item id is given, while the parameterless
        /// constructor leaves it 0.
        /// </summary>
        public GainItemEvent(int itemId, int quantity = 1)
        {
            ItemId = itemId;
            Quantity = quantity;
        }

        private static object _lock = new object();

        public static GainItemEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new GainItemEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "GainItem";
        }
    }

    internal class HarvestCraftEvent : IItemMatchable, IEvent
    {
        public int CraftId { get; set; }
        /// <summary>
        /// ItemId mirrors CraftId, so anything matching on IItemMatchable compares against the
        /// craft id; HarvestCraftWithItemIdEvent carries an item id under its own identifier.
        /// </summary>
        public int ItemId { get { return CraftId; } }
        
        private static HarvestCraftEvent _sharedEvent;
        public HarvestCraftEvent()
        {
        }
        public HarvestCraftEvent(int craftId)
        {
            CraftId = craftId;
        }

        private static object _lock = new object();

        public static HarvestCraftEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new HarvestCraftEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "HarvestCraft";
        }
    }

    internal class HarvestCraftWithItemIdEvent : IItemMatchable, IEvent
    {
        public int ItemId { get; set; }
        
        private static HarvestCraftWithItemIdEvent _sharedEvent;
        public HarvestCraftWithItemIdEvent()
        {
        }
        public HarvestCraftWithItemIdEvent(int itemId)
        {
            ItemId = itemId;
        }

        private static object _lock = new object();

        public static HarvestCraftWithItemIdEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new HarvestCraftWithItemIdEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            // The identifier HarvestedCraftWithItemId differs from the class name, so any code
            // registering with Messenger directly must use this exact string.
            return "HarvestedCraftWithItemId";
        }
    }

    internal class InstallBinaryEvent : IEvent 
    {
        public int BinaryId { get; set; }
        
        private static InstallBinaryEvent _sharedEvent;
        public InstallBinaryEvent()
        {
        }
        public InstallBinaryEvent(int binaryId)
        {
            BinaryId = binaryId;
        }

        private static object _lock = new object();

        public static InstallBinaryEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new InstallBinaryEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "InstallBinary";
        }
    }

    /// <summary>
    /// Carries an item id and a callback that takes the created WallDecoBlock; the event only
    /// stores the callback and never invokes it itself.
    /// </summary>
    public class InstantiateWallDecoItemEvent : IEvent
    {
        private int _itemId;
        private Action<Belsavel.CellBoard.WallDecoBlock> _creationCallback;

        private static InstantiateWallDecoItemEvent _sharedEvent;
        
        private InstantiateWallDecoItemEvent()
        {
        }
        
        public InstantiateWallDecoItemEvent(int itemId, Action<Belsavel.CellBoard.WallDecoBlock> creationCallback)
        {
            _itemId = itemId;
            _creationCallback = creationCallback;
        }

        private static object _lock = new object();

        public static InstantiateWallDecoItemEvent GetSharedEvent()
        {
            if (_sharedEvent == null)
            {
                lock (_lock)
                {
                    if (_sharedEvent == null)
                    {
                        _sharedEvent = new InstantiateWallDecoItemEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public int ItemId
        {
            get { return _itemId; }
        }

        public Action<Belsavel.CellBoard.WallDecoBlock> CreationCallback
        {
            get { return _creationCallback; }
        }

        public string GetEventIdentifier()
        {
            // The identifier EnterWallDecoEditMode differs from the class name, so listeners for
            // this event register under that string.
            return "EnterWallDecoEditMode";
        }
    }

    /// <summary>
    /// A single identifier covers both adding and removing, and the event does not record which one
    /// happened.
    /// </summary>
    public class ItemAddedOrRemovedFromBoardEvent : IItemMatchable, IEvent
    {
        public int ItemId { get; set; }
        
        private static ItemAddedOrRemovedFromBoardEvent _sharedEvent;
        public ItemAddedOrRemovedFromBoardEvent()
        {
        }
        public ItemAddedOrRemovedFromBoardEvent(int itemId)
        {
            ItemId = itemId;
        }

        private static object _lock = new object();

        public static ItemAddedOrRemovedFromBoardEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new ItemAddedOrRemovedFromBoardEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "ItemAddedOrRemovedFromBoard";
        }
    }

    internal class LevelUpBinaryEvent : IEvent
    {
        public int BinaryId { get; set; }
        public int BinaryLevel { get; set; }
        
        private static LevelUpBinaryEvent _sharedEvent;
        public LevelUpBinaryEvent()
        {
        }
        public LevelUpBinaryEvent(int binaryId, int binaryLevel)
        {
            BinaryId = binaryId;
            BinaryLevel = binaryLevel;
        }

        private static object _lock = new object();

        public static LevelUpBinaryEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new LevelUpBinaryEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            // The identifier is spelled LeveUpBinary as written, so code registering with
            // Messenger directly must use this exact spelling.
            return "LeveUpBinary";
        }
    }

    internal class PlaceItemEvent : IItemMatchable, IEvent
    {
        public int ItemId { get; set; }
        
        private static PlaceItemEvent _sharedEvent;
        public PlaceItemEvent()
        {
        }
        public PlaceItemEvent(int itemId)
        {
            ItemId = itemId;
        }

        private static object _lock = new object();

        public static PlaceItemEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new PlaceItemEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "PlaceItem";
        }
    }

    /// <summary>
    /// Quest-criterion events store their data as KeyValueMatchable pairs keyed by
    /// QuestCriterionMessage field names, and the list is reachable only through the explicit
    /// IKeyValueMatchableHolder.Matchables.
    /// </summary>
    internal class CollectBabiesEvent : IKeyValueMatchableHolder, IEvent
    {
        System.Collections.Generic.List<KeyValueMatchable> IKeyValueMatchableHolder.Matchables
        {
            get { return matchables; }
        }

        private static CollectBabiesEvent _sharedEvent;
        /// <summary>
        /// Created per instance, so the shared instance and any event built without arguments hold
        /// an empty list; the getter returns this list itself, so changes made through it reach the
        /// event.
        /// </summary>
        private System.Collections.Generic.List<KeyValueMatchable> matchables = new System.Collections.Generic.List<KeyValueMatchable>();
        
        public CollectBabiesEvent()
        {
        }
        public CollectBabiesEvent(string worldId, int numberOfBabies)
        {
            // The world id goes under name and the baby count under exact.
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.name", worldId));
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.exact", numberOfBabies));
        }

        private static object _lock = new object();

        public static CollectBabiesEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new CollectBabiesEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "CollectBabies";
        }
    }

    internal class CompletePuzzleLevelEvent : IKeyValueMatchableHolder, IEvent
    {
        System.Collections.Generic.List<KeyValueMatchable> IKeyValueMatchableHolder.Matchables
        {
            get { return matchables; }
        }

        private static CompletePuzzleLevelEvent _sharedEvent;
        private System.Collections.Generic.List<KeyValueMatchable> matchables = new System.Collections.Generic.List<KeyValueMatchable>();
        
        public CompletePuzzleLevelEvent()
        {
        }
        public CompletePuzzleLevelEvent(string levelId, int stars, int score)
        {
            // The level id goes under name and the stars under rating.
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.name", levelId));
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.rating", stars));
        }

        private static object _lock = new object();

        public static CompletePuzzleLevelEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new CompletePuzzleLevelEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "CompleteLevel";
        }
    }

    internal class DestroyTilesAndWinEvent : IKeyValueMatchableHolder, IEvent
    {
        System.Collections.Generic.List<KeyValueMatchable> IKeyValueMatchableHolder.Matchables
        {
            get { return matchables; }
        }

        private static DestroyTilesAndWinEvent _sharedEvent;
        private System.Collections.Generic.List<KeyValueMatchable> matchables = new System.Collections.Generic.List<KeyValueMatchable>();
        
        public DestroyTilesAndWinEvent()
        {
        }
        /// <summary>
        /// DestroyTilesAndWinEvent, DestroyTilesEvent and DestroyTilesSingleMoveEvent build the
        /// same three pairs (name, category, exact) and differ only in identifier, so a listener
        /// tells them apart by which identifier it attached to.
        /// </summary>
        public DestroyTilesAndWinEvent(string levelId, int tileType, int amount)
        {
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.name", levelId));
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.category", tileType));
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.exact", amount));
        }

        private static object _lock = new object();

        public static DestroyTilesAndWinEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new DestroyTilesAndWinEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "DestroyTilesAndWin";
        }
    }

    internal class DestroyTilesEvent : IKeyValueMatchableHolder, IEvent
    {
        System.Collections.Generic.List<KeyValueMatchable> IKeyValueMatchableHolder.Matchables
        {
            get { return matchables; }
        }

        private static DestroyTilesEvent _sharedEvent;
        private System.Collections.Generic.List<KeyValueMatchable> matchables = new System.Collections.Generic.List<KeyValueMatchable>();
        
        public DestroyTilesEvent()
        {
        }
        public DestroyTilesEvent(string levelId, int tileType, int amount)
        {
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.name", levelId));
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.category", tileType));
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.exact", amount));
        }

        private static object _lock = new object();

        public static DestroyTilesEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new DestroyTilesEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "DestroyTiles";
        }
    }

    internal class DestroyTilesSingleMoveEvent : IKeyValueMatchableHolder, IEvent
    {
        System.Collections.Generic.List<KeyValueMatchable> IKeyValueMatchableHolder.Matchables
        {
            get { return matchables; }
        }

        private static DestroyTilesSingleMoveEvent _sharedEvent;
        private System.Collections.Generic.List<KeyValueMatchable> matchables = new System.Collections.Generic.List<KeyValueMatchable>();
        
        public DestroyTilesSingleMoveEvent()
        {
        }
        public DestroyTilesSingleMoveEvent(string levelId, int tileType, int amount)
        {
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.name", levelId));
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.category", tileType));
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.exact", amount));
        }

        private static object _lock = new object();

        public static DestroyTilesSingleMoveEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new DestroyTilesSingleMoveEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "DestroyTilesSingleMove";
        }
    }

    internal class HaveStarsOnWorldEvent : IKeyValueMatchableHolder, IEvent
    {
        System.Collections.Generic.List<KeyValueMatchable> IKeyValueMatchableHolder.Matchables
        {
            get { return matchables; }
        }

        private static HaveStarsOnWorldEvent _sharedEvent;
        private System.Collections.Generic.List<KeyValueMatchable> matchables = new System.Collections.Generic.List<KeyValueMatchable>();
        
        public HaveStarsOnWorldEvent()
        {
        }
        public HaveStarsOnWorldEvent(string worldId, int stars)
        {
            // The world id goes under name and the star count under exact.
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.name", worldId));
            this.matchables.Add(new KeyValueMatchable("QuestCriterionMessage.exact", stars));
        }

        private static object _lock = new object();

        public static HaveStarsOnWorldEvent GetSharedEvent()
        {
            if(_sharedEvent == null )
            { 
                lock( _lock)
                {
                    if( _sharedEvent == null )
                    {
                        _sharedEvent = new HaveStarsOnWorldEvent();
                    }
                }
            }
            return _sharedEvent;
        }

        public string GetEventIdentifier()
        {
            return "HaveStarsOnWorld";
        }
    }
}
