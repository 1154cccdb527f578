/*
 * Change event recording item quantities added to an order board slot, stored as two parallel int
 * arrays for protobuf.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard.ChangeEvents {
    [ProtoContract]
    [Serializable]
    public class OrderBoardAddQuantityChangeEventMessage : ProtobufMessage, IChangeEvent {
        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }
        [ProtoMember(2)]
        public int slotId;
        [ProtoMember(3)]
        public int[] itemList;
        [ProtoMember(4)]
        public int[] countList;

        /// <summary>
        /// Leaves ChangeEventMessage and both arrays unset; only the two-argument constructor fills
        /// them.
        /// </summary>
        public OrderBoardAddQuantityChangeEventMessage() {
        }

        /// <summary>
        /// Splits each pair across matching indices: [(5,2),(9,1)] gives itemList [5,9] and
        /// countList [2,1]. An empty input yields two empty arrays.
        /// </summary>
        public OrderBoardAddQuantityChangeEventMessage(int slotId, KeyValuePair<int, int>[] itemIdCountList) {
            ChangeEventMessage = new ChangeEventMessage();
            this.slotId = slotId;
            itemList = new int[itemIdCountList.Length];
            countList = new int[itemIdCountList.Length];
            for (int i = 0; i < itemIdCountList.Length; ++i) {
                itemList[i] = itemIdCountList[i].Key;
                countList[i] = itemIdCountList[i].Value;
            }
        }
    }
}
