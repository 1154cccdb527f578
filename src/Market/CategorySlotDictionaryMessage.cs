/*
 * Serializable int-keyed dictionary whose values are untyped objects.
 */
using System;

using Belsavel.Core.Protobuf;

namespace Belsavel.Market
{
    [Serializable]
    [ProtoContractTemplate(true)]
    public class CategorySlotDictionaryMessage : ProtobufDictionary<int, object>
    {
    }
}
