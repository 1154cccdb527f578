/*
 * Protobuf task made of a criteria list, an action string and an event name; QuestMessage holds an
 * array of these.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.GameContext
{
    [Serializable]
    [ProtoContract]
    public class QuestTaskMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public List<QuestCriterionMessage> criteria;

        [ProtoMember(2)]
        public string action;

        [ProtoMember(3)]
        public string eventName;
    }
}
