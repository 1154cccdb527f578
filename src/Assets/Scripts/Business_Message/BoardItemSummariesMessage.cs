/*
 * A protobuf message carrying a board id and a list of item summaries for that board, as fields 1
 * and 2.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;
using System.Collections.Generic;

namespace Belsavel.Items
{
	[ProtoContract]
	[Serializable]
	public class BoardItemSummariesMessage : ProtobufMessage
	{

		[ProtoMember(1)]
		public int boardId;
		
		[ProtoMember(2)]
		public List<BoardItemSummaryMessage> summaries;


		public BoardItemSummariesMessage()
		{
		}

	
	}	
}
