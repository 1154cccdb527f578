/*
 * A protobuf message naming one summary by key and holding its string-to-int values as field 2.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;


namespace Belsavel.Items
{
	[ProtoContract]
	[Serializable]
	public class BoardItemSummaryMessage : ProtobufMessage
	{

		[ProtoMember(1)]
		public string summaryKey;
		
		[ProtoMember(2)]
		public StringToIntDictionaryMessage summaryDictionary;


		public BoardItemSummaryMessage()
		{
		}

	
	}	
}
