/*
 * Batches change events for transport by wrapping each one in a SelfDescribingProtobufMessage. It
 * later unwraps them back into IChangeEvent objects, keeping their order.
 */
using Belsavel.Core.Protobuf;
using System.Collections.Generic;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class ChangeEventMessageList : ProtobufMessage
    {
        [ProtoMember(1, IsRequired = true)]
        public SelfDescribingProtobufMessage[] changeEvents;

        public ChangeEventMessageList()
        {
        }

        public ChangeEventMessageList(IChangeEvent[] givenChangeEvents)
        {
            this.changeEvents = new SelfDescribingProtobufMessage[givenChangeEvents.Length];
            for (int i = 0; i < givenChangeEvents.Length; i++)
            {
                // Every event must also implement ISerializableByteArray, or this cast throws
                // InvalidCastException. A null givenChangeEvents throws on Length.
                this.changeEvents[i] = new SelfDescribingProtobufMessage((ISerializableByteArray)givenChangeEvents[i]);
            }
        }

        public IChangeEvent[] GetChangeEventList()
        {
            List<IChangeEvent> eventsList = new List<IChangeEvent>();
            // A null changeEvents yields an empty array instead of throwing.
            if (this.changeEvents != null)
            {
                for (int i = 0; i < this.changeEvents.Length; i++)
                {
                    // A null contained message is skipped, which shortens the result. A non-null
                    // message that is not an IChangeEvent makes the cast throw
                    // InvalidCastException.
                    IChangeEvent changeEvent = (IChangeEvent)changeEvents[i].GetContainedMessage();
                    if (changeEvent != null)
                    {
                        eventsList.Add(changeEvent);
                    }
                }
            }
            return eventsList.ToArray();
        }
    }
}
