/*
 * Protobuf data with a mandatory flag, a delay and text; QuestMessage carries one as introView at
 * tag 28.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.GameContext
{
    [Serializable]
    [ProtoContract]
    public class IntroViewMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public bool mandatory;

        [ProtoMember(2)]
        public float delay;

        [ProtoMember(3)]
        public string text;
    }
}
