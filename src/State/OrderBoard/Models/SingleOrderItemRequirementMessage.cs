/*
 * Carries one item requirement of an order: the item id and how many are fulfilled out of how many
 * are required.
 */
using System;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard {
    [ProtoContract]
    [Serializable]
    public class SingleOrderItemRequirementMessage : ProtobufMessage {
        [ProtoMember(1), S8ServerDefaultValue(0)]
        public int itemId;
        [ProtoMember(2), S8ServerDefaultValue(0)]
        public int fulfilledCount;
        [ProtoMember(3), S8ServerDefaultValue(0)]
        public int requiredCount;

        /// <summary>
        /// Zeroes every field, the same as each field's S8ServerDefaultValue(0).
        /// </summary>
        public SingleOrderItemRequirementMessage() {
            itemId = 0;
            fulfilledCount = 0;
            requiredCount = 0;
        }
    }
}
