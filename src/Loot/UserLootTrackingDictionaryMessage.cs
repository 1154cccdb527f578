/*
 * Serializable int-keyed dictionary of UserLootTrackingMessage records, keyed by drop id.
 */
using System;

using Belsavel.Core.Protobuf;

namespace Belsavel.Loot
{
    [Serializable]
    [ProtoContractTemplate]
    public class UserLootTrackingDictionaryMessage : ProtobufDictionary<int, UserLootTrackingMessage>
    {
    }
}
