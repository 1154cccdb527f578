/*
 * Protobuf dictionary message with Int32 keys and object values.
 */
using System;
using Belsavel.Core.Protobuf;

namespace Belsavel.Crafting
{
	[Serializable]
	[ProtoContractTemplate(true)]
	public class CraftDictionaryMessage : ProtobufDictionary<Int32, Object>
	{
		public CraftDictionaryMessage()
		{
		}
	}
}
