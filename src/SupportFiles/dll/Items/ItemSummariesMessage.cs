/*
 * A protobuf message that wraps a list of board summaries.
 */
using System;
using ProtoBuf;
using System.Collections.Generic;

namespace Belsavel.Items
{
	[Serializable]
	[ProtoContract]
	public class ItemSummariesMessage : Belsavel.Core.Protobuf.ProtobufMessage
	{
		[ProtoMember(1)]
		public List<BoardItemSummariesMessage> boardSummaries;
	}
}
