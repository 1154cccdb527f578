/*
 * Protobuf dictionary keyed by Int32 with Object values, marked as a contract template.
 */
using System;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContractTemplate(true)]
	public class ExpansionDictionaryMessage : ProtobufDictionary<Int32, Object>
	{
		public ExpansionDictionaryMessage()
		{
		}
	}
}
