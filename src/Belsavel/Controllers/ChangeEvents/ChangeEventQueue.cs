/*
 * Holds change events in order with consecutive version numbers, starting from a base version that
 * is reported while the queue is empty. AddChangeEvent stamps each event with the next version.
 * Copying one queue into another renumbers the events from the target's next version. The
 * controller uses this type for both its queued and its in-flight events, and turns it into arrays
 * for sending and caching.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core.ChangeEvents
{
    [Serializable]
    public class ChangeEventQueue : IEnumerable<IChangeEvent>
    {
        private List<IChangeEvent> _queue;
        
        protected ChangeEventQueue()
        {
            _queue = new List<IChangeEvent>();
        }

        public ChangeEventQueue(uint changeEventVersion) : this()
        {
            BaseChangeEventVersion = changeEventVersion;
        }

        /// <summary>
        /// A copy keeps the source's base and renumbers from it, so a source already numbered
        /// consecutively from its base keeps its versions.
        /// </summary>
        public ChangeEventQueue(ChangeEventQueue otherQueue) : this(otherQueue.BaseChangeEventVersion)
        {
            if (otherQueue == null)
            {
                throw new Exception("Adding events from null queue");
            }

            AddEventsFromQueue(otherQueue);
        }

        public uint NextChangeEventVersion
        {
            get
            {
                if(IsEmpty)
                {
                    return BaseChangeEventVersion;
                }
                // Example: base 10 holding v10 and v11 gives 12; empty, it gives 10.
                return(_queue.GetLast().ChangeEventMessage.version + 1);
            }
        }

        public uint BaseChangeEventVersion { get; private set; }

        public string VersionDescription
        {
            get
            {
                if(IsEmpty)
                {
                    return string.Format("(empty) v{0}", BaseChangeEventVersion);
                }
                else
                {
                    return string.Format("v{0}-v{1}", _queue.GetFirst().ChangeEventMessage.version, _queue.GetLast().ChangeEventMessage.version);
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                return _queue.IsEmpty();
            }
        }

        //For external use
        public void AddChangeEvent(IChangeEvent changeEvent)
        {
            // Any version the event already carried is overwritten.
            changeEvent.ChangeEventMessage.version = NextChangeEventVersion;
            AddChangeEventWithoutVersionChange(changeEvent);
        }

        //For internal use
        public void AddChangeEventWithoutVersionChange(IChangeEvent changeEvent)
        {
            _queue.Add(changeEvent);
        }
        
        public void AddEventsFromQueue(ChangeEventQueue otherQueue)
        {
            foreach (var changeEvent in otherQueue)
            {
                // Goes through AddChangeEvent, so copied events are renumbered from this queue's
                // next version.
                AddChangeEvent(changeEvent);
            }
        }

        public void DiscardChangeEventsBeforeVersion(uint givenVersion)
        {
            // Example: v5, v6, v7 with 7 removes v5 and v6 and sets base 7; with 9 it empties and
            // sets base 9.
            while (!IsEmpty && _queue[0].ChangeEventMessage.version < givenVersion)
            {
                _queue.RemoveAt(0);
            }
            
            if (IsEmpty)
            {
                BaseChangeEventVersion = givenVersion;
            }
            else
            {
                BaseChangeEventVersion = _queue[0].ChangeEventMessage.version;
            }
        }

        public IEnumerator<IChangeEvent> GetEnumerator()
        {
            foreach (IChangeEvent changeEvent in _queue)
            {
                if (changeEvent == null)
                {
                    // Iteration stops at the first null entry, so later events are neither yielded
                    // nor copied; GetSelfDescribedMessageList and ToArray read the list directly.
                    break;
                }
                yield return changeEvent;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SelfDescribingProtobufMessage[] GetSelfDescribedMessageList()
        {
            var selfDescribedArray = new SelfDescribingProtobufMessage[_queue.Count];
            for (int i = 0; i < _queue.Count; i++)
            {
                selfDescribedArray[i] = new SelfDescribingProtobufMessage(_queue[i]);
            }
            
            return selfDescribedArray;
        }

        public IChangeEvent[] ToArray()
        {
            return _queue.ToArray();
        }
    }
}
