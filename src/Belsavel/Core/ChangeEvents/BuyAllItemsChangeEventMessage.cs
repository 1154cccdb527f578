/*
 * Protobuf change event for buying several items at once. It carries itemIds and quantities lists,
 * a tracking source code and a target item id. BuyAllItemsChangeEventSource holds the one source
 * code value shown, which is 1.
 */
using Belsavel.Core.Protobuf;
using System.Collections.Generic;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    public static class BuyAllItemsChangeEventSource
    {
        public static int UPGRADE = 1;
    }

    [ProtoContract]
    public class BuyAllItemsChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        public BuyAllItemsChangeEventMessage(int source)
        {
            ChangeEventMessage = new ChangeEventMessage();
            trackingSource = source;
        }

        /// <summary>
        /// Chains to the source constructor with 0, so even a parameterless instance gets a fresh
        /// header and a trackingSource of 0. The two lists stay null until assigned.
        /// </summary>
        public BuyAllItemsChangeEventMessage() : this(0)
        {
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }
        
        /// <summary>
        /// With OverwriteList, protobuf-net replaces an existing list on deserialization instead of
        /// appending to it; the same applies to quantities.
        /// </summary>
        [ProtoMember(2, OverwriteList = true)]
        public List<int> itemIds;
        
        [ProtoMember(3, OverwriteList = true)]
        public List<int> quantities;

        [ProtoMember (4)]
        public int trackingSource;

        [ProtoMember(5)]
        public int targetItemId;
    }
}
