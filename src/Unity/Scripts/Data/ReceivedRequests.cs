/*
 * Protobuf message for one request received from another player: the sender, the item and
 * quantity, the time it arrived and whether it was accepted. Field numbers 1 to 8 match
 * GiftMessage in name and type, while numbers 9 to 11 hold different fields.
 */
using ProtoBuf;
using System;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core.GameContext
{
	[Serializable]
	[ProtoBuf.ProtoContract]
	public class ReceivedRequestMessage : ProtobufMessage
	{	
		[ProtoBuf.ProtoMember(1)]
		public string requestId;
		
		[ProtoBuf.ProtoMember(2)]
		public bool hasAcceptedRequest;
		
		[ProtoBuf.ProtoMember(3)]
		public string senderAccountId;
		
		[ProtoBuf.ProtoMember(4)]
		public string senderProfileId;
		
		[ProtoBuf.ProtoMember(5)]
		public string senderName;
		
		[ProtoBuf.ProtoMember(6)]
		public int itemId;

		[ProtoBuf.ProtoMember(7)]
		public int itemQuantity;

		[ProtoBuf.ProtoMember(8)]
		public int receivedTime;

		[ProtoBuf.ProtoMember(9)]
		public string senderFbuid;

		[ProtoBuf.ProtoMember(10)]
		public string facebookName;

		[ProtoBuf.ProtoMember(11)]
		public int senderLevel;
	}
}
