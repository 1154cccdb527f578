/*
 * Holds a protobuf list of buffered order objects, with DynamicType so each element's concrete
 * type is written too.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Items;

namespace Belsavel.OrderBoard {
	[ProtoContract]
	[Serializable]
	public class UserBufferedOrdersMessage : ProtobufMessage {
		[ProtoMember(1, DynamicType=true, Name="bufferedOrders")]
        private List<object> _bufferedOrders;
		/// <summary>
		/// Creates the list on first read when the field is null, so callers can add without a null
		/// check.
		/// </summary>
		public List<object> BufferedOrders { 
            get {
                if (_bufferedOrders == null) {
                    _bufferedOrders = new List<object>();
                }
                return _bufferedOrders;
            }
        }
	}
}
