/*
 * Protobuf dictionary mapping loot pool drop keys to their LootPoolMessage records.
 */
using System;

namespace Belsavel.Loot
{
		[Serializable]
		[Belsavel.Core.Protobuf.ProtoContractTemplate]
    public class LootPoolDictionaryMessage : Belsavel.Core.Protobuf.ProtobufDictionary<String, LootPoolMessage>
    {
    }
}
