/*
 * Protobuf dictionary mapping loot entry keys to their LootEntryMessage records.
 */
using System;

namespace Belsavel.Loot
{
		[Serializable]
		[Belsavel.Core.Protobuf.ProtoContractTemplate]
    public class LootEntryDictionaryMessage : Belsavel.Core.Protobuf.ProtobufDictionary<string, LootEntryMessage>
    {
    }
}
