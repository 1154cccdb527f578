/*
 * Groups a user's order state for protobuf: active orders as int-keyed dictionaries of
 * dictionaries, and the buffered orders list.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Items;

using OrderList = System.Collections.Generic.List<object>;

namespace Belsavel.OrderBoard {
	[ProtoContract]
	[Serializable]
	public class UserOrdersMessage : ProtobufMessage {
		[ProtoMember(1)]
		public UserActiveOrdersPerBoardDictionaryMessage activeOrdersPerBoard;
		[ProtoMember(2)]
		public UserBufferedOrdersMessage bufferedOrders;
	}
}
