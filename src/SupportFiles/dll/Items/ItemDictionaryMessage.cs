/*
 * A protobuf dictionary template that maps Int32 keys to untyped object values.
 */
using System;
using Belsavel.Core.Protobuf;

namespace Belsavel.Items
{
	[Serializable]
	[ProtoContractTemplate(true)]
	public class ItemDictionaryMessage : ProtobufDictionary<Int32, Object>
	{
		public ItemDictionaryMessage()
		{
		}
	}
}
