/*
 * Protobuf message that bundles two lists, received requests as field 1 and received gifts as
 * field 2.
 */
using System.Collections.Generic;
using ProtoBuf;
using System;
using UnityEngine;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core.GameContext
{
	[Serializable]
	[ProtoBuf.ProtoContract]
	public class NewsMessage : ProtobufMessage
	{	
		[ProtoBuf.ProtoMember(1)]
		public List<ReceivedRequestMessage> receivedRequests;

		[ProtoBuf.ProtoMember(2)]
		public List<GiftMessage> receivedGifts;
	}
}
