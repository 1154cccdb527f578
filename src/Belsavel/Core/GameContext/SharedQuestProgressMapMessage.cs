/*
 * Protobuf dictionary from int keys to QuestProgressMessage values, adding nothing to
 * ProtobufDictionary.
 */
using System;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core.GameContext
{
    [Serializable]
    [ProtoContractTemplate]
    public class SharedQuestProgressMapMessage : ProtobufDictionary<int, QuestProgressMessage>
    {
    }
}
