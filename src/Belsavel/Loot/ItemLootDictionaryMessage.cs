/*
 * Protobuf dictionary mapping item loot ids to their ItemLootMessage records.
 */
using System;

namespace Belsavel.Loot
{
		[Serializable]
		[Belsavel.Core.Protobuf.ProtoContractTemplate]
    public class ItemLootDictionaryMessage : Belsavel.Core.Protobuf.ProtobufDictionary<int, ItemLootMessage>
    {
    }
}
