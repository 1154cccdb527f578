/*
 * Protobuf quest criterion with a name, a category and two integers, rating and exact;
 * QuestTaskMessage holds a list of them.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.GameContext
{
    [Serializable]
    [ProtoContract]
    public class QuestCriterionMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public string name;

        [ProtoMember(2)]
        public string category;

        [ProtoMember(3)]
        public int rating;

        [ProtoMember(4)]
        public int exact;
    }
}
