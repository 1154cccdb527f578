/*
 * Protobuf wrapper that exposes its OrderMessage, field 1, through IOrderMessage; the field starts
 * out non-null.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard
{
	[Serializable]
	[ProtoContract]
	public class AppOrderMessage : ProtobufMessage, IOrderMessage
	{
		[ProtoMember(1)]
		public OrderMessage baseOrder = new OrderMessage();

		public OrderMessage BaseOrder
		{
			get { return baseOrder; }
		}
	}
}
