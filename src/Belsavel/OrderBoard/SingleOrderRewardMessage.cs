/*
 * Carries an order's reward counts of coins, experience and favor, each as a protobuf field.
 */
using System;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard {
    [ProtoContract]
    [Serializable]
    public class SingleOrderRewardMessage : ProtobufMessage {
        [ProtoMember(1), S8ServerDefaultValue(0)]
        public int coinCount;
        [ProtoMember(2), S8ServerDefaultValue(0)]
        public int expCount;
        [ProtoMember(3), S8ServerDefaultValue(0)]
        public int favorCount;

        /// <summary>
        /// Sets all three counts to zero, matching the S8ServerDefaultValue(0) on each field.
        /// </summary>
        public SingleOrderRewardMessage() {
            coinCount = 0;
            expCount = 0;
            favorCount = 0;
        }
    }
}
